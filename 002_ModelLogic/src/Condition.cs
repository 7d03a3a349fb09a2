/*
 * Holds one node of an integer expression tree: an Operation, a container key or a constant,
 * checked in that order, so a set Operation hides Key and Value. GetValue evaluates the node
 * against an IContainer, and IsValid counts any positive result as true. ConditionConverter stores
 * the node as the text ToCompactString writes and Token.Parse reads back.
 */
using System;
using Model.Logic.Parse;
using Newtonsoft.Json;

namespace Model.Logic
{
	[JsonConverter (typeof(ConditionConverter))]
	[Serializable]
	public sealed class Condition
	{	
		[JsonProperty ("value")]
		private int Value { get; set;}

		[JsonProperty ("key")]
		private string Key{ get; set;}

		[JsonProperty ("operation")]
		private Operation Operation{ get; set;}

		public Condition ()
		{

		}

		public Condition (Operation operation = null, string itemKey = null, int constantValue = 0)
		{
			Operation = operation;
			Key = itemKey;
			Value = constantValue;
		}

		public Condition (int constantValue = 0)
		{
			Operation = null;
			Key = null;
			Value = constantValue;
		}

		public Condition (string itemKey = null)
		{
			Operation = null;
			Key = itemKey;
			Value = 0;
		}

		/// <summary>
		/// Zero and negative both count as false; a key holding 3 counts as true.
		/// </summary>
		public bool IsValid (IContainer container)
		{         
			return GetValue (container) > 0;
		}

		public int GetValue (IContainer container)
		{
			if (Operation != null) {
				return Operation.GetResult (container);
			}

			if (!string.IsNullOrEmpty (Key)) {
				return container [Key];
			}

			return Value;
		}

		/// <summary>
		/// The parent operator lets a matching operation drop its outer brackets, so with the
		/// default And a top-level "a and b" is written bare.
		/// </summary>
		public string ToCompactString (Operation.Type parentOperation = Operation.Type.And)
		{
			if (Operation != null) {
				return Operation.ToCompactString (parentOperation);
			}
			if (!string.IsNullOrEmpty (Key)) {
				return Key;
			}
			return Value.ToString ();
		}
        
		public static Condition FromCompactString (string compactString)
		{
			if (string.IsNullOrEmpty (compactString)) {
				return null;
			}

			return Token.Parse (compactString).GetCondition ();
		}

		/// <summary>
		/// Renames every matching key in the tree; the non-short-circuit | visits both operands of an
		/// operation.
		/// </summary>
		public bool IsCanReplaceRecursive (string fromKey, string toKey)
		{
			// Returns true if any key in the subtree was renamed; an operation node's own Key is
			// not examined.
			if (Operation != null) {
				return Operation.OperatorA.IsCanReplaceRecursive (fromKey, toKey) | 
					Operation.OperatorB.IsCanReplaceRecursive (fromKey, toKey);
			}

			if (Key == fromKey) {
				Key = toKey;
				return true;
			}
			return false;
		}

		public override string ToString ()
		{
			if (Operation != null) {
				return Operation.ToString ();
			}

			if (!string.IsNullOrEmpty (Key)) {
				return Key;
			}

			return Value.ToString ();
		}
	}
}
