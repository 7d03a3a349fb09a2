using System;
using System.Collections.Generic;
using System.Linq;
using Model.Logic;
using Newtonsoft.Json;

// dotnet run --project example/Logic -- "gold>=10 and wood>0" "gold-=10;wood++" gold=12 wood=1
var values = new Values ();
foreach (string pair in args.Skip (2)) {
	string[] parts = pair.Split ('=');
	values [parts [0]] = int.Parse (parts [1]);
}
Condition condition = Condition.FromCompactString (args [0]);
ActionList actions = new ActionList (ActionList.DeserializeCompact (args [1]));
bool passed = condition.IsValid (values);
actions.ForEach (action => action.Process (values));

Console.WriteLine (string.Join (" ", values.Select (pair => pair.Key + "=" + pair.Value)));
Console.WriteLine ("condition, before the actions: " + passed);
Console.WriteLine (JsonConvert.SerializeObject (new { condition, actions }));

/// <summary>
/// The caller's store of named values, handed to the rules; unknown names read as 0.
/// </summary>
class Values : Dictionary<string, int>, IContainer
{
	public new int this [string key] {
		get { return TryGetValue (key, out int value) ? value : 0; }
		set { base [key] = value; }
	}
}
