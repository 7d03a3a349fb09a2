/*
 * Named integer store that actions write and conditions read, enumerable as pairs.
 */
using System.Collections.Generic;

namespace Model.Logic
{
	public interface IContainer : IEnumerable<KeyValuePair<string,int>>
	{
		int this[string id]{ get; set;}
	}
}
