/*
 * Applies one assignment-style step, such as "gold += 5", to a named integer in an IContainer. The
 * step is stored as a target key, an operand string and an operation type. ToCompactString and
 * ParseFromCompactString convert it to and from the one-line text that ActionList joins with
 * semicolons.
 */
using Newtonsoft.Json;

using Newtonsoft.Json.Converters;
using System;
using UnityEngine;

namespace Model.Logic
{
	[Serializable]
	public sealed class Action
	{
		[JsonProperty ("item")]
		public string item;
		[JsonProperty ("value")]
		public string value;
		[JsonProperty ("action"), JsonConverter (typeof(StringEnumConverter))]
		public Type operation;

		public Action ()
		{
		}

		public Action (Type operation, string item, string value = "")
		{
			this.operation = operation;
			this.item = item;
			this.value = value;
		}

		public Action (Type operation, string item, int value)
		{
			this.operation = operation;
			this.item = item;
			this.value = value.ToString ();
		}

		/// <summary>
		/// The operand is resolved before the switch: "5" gives 5, while "price" gives
		/// container["price"]. Div is integer division, so 7 /= 2 leaves 3, and a zero operand
		/// throws DivideByZeroException.
		/// </summary>
		public void Process (IContainer container)
		{
			int result = 0;
			if (!int.TryParse (value, out result)) {
				result = container [value];
			}

			switch (operation) {
			case Type.set:
				container [item] = result;
				return;
			case Type.add:
				container [item] += result;
				return;
			case Type.sub:
				container [item] -= result;
				return;
			case Type.inc:
				container [item] += 1;
				return;
			case Type.dec:
				container [item] -= 1;
				return;
			case Type.mult:
				container [item] *= result;
				return;
			case Type.div:
				container [item] /= result;
				return;
			default:
				throw new NotImplementedException ();
			}
		}

		/// <summary>
		/// inc and dec leave the operand out, and ParseFromCompactString reads "x ++" back with an
		/// empty value that those two types never use.
		/// </summary>
		public string ToCompactString ()
		{
			switch (operation) {
			case Type.set:
				return string.Format ("{0} = {1}", item, value);
			case Type.add:
				return string.Format ("{0} += {1}", item, value);
			case Type.sub:
				return string.Format ("{0} -= {1}", item, value);			
			case Type.inc:
				return string.Format ("{0} ++", item);
			case Type.dec:
				return string.Format ("{0} --", item);
			case Type.mult:
				return string.Format ("{0} *= {1}", item, value);
			case Type.div:
				return string.Format ("{0} /= {1}", item, value);
			default:
				throw new NotImplementedException ();
			}
		}

		public static Action ParseFromCompactString (string actionString)
		{
			// Spaces are removed first, so "x += 5" and "x+=5" parse alike. Two-character
			// operators are tried before "=" because "x+=5" also contains "=" and would otherwise
			// become set with item "x+". "x=-5" matches only "=" and keeps "-5" as its value. Text
			// with no operator returns null.
			string stripped = actionString.Replace (" ", string.Empty);
			Action action = null;
			if (TryParseAction (stripped, "+=", Type.add, out action)) {
				return action;
			}

			if (TryParseAction (stripped, "-=", Type.sub, out action)) {
				return action;
			}

			if (TryParseAction (stripped, "++", Type.inc, out action)) {
				return action;
			}

			if (TryParseAction (stripped, "--", Type.dec, out action)) {
				return action;
			}

			if (TryParseAction (stripped, "*=", Type.mult, out action)) {
				return action;
			}

			if (TryParseAction (stripped, "/=", Type.div, out action)) {
				return action;
			}
		
			if (TryParseAction (stripped, "=", Type.set, out action)) {
				return action;
			}

			return null;
		}

		private static bool TryParseAction (string stripped, string operatorString, Type actionType, out Action action)
		{
			action = null;
			if (stripped.Contains (operatorString)) {
				// Only the first two pieces are kept, so "a=b=c" gives item "a" and value "b". An
				// operator at the end, as in "x++", leaves an empty value.
				string[] parts = stripped.Split (new string[] { operatorString }, StringSplitOptions.None);
				string item = parts [0];
				string value = "";
				if (parts.Length > 1) {
					value = parts [1];
				}

				if (parts.Length >= 2) {
					action = new Action (actionType, item, value);
					return true;
				}
			}
			return false;
		}
		#region Types
		public enum Type
		{
			set,
			add,
			sub,
			inc,
			dec,
			mult,
			div
		}
		#endregion
	}
}
