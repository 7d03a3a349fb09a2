/*
 * Keeps an ordered list of actions that Json.NET writes, through ActionListConverter, as one
 * string of compact action forms joined by semicolons.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Model.Logic
{
	[System.Serializable]
	[JsonConverter (typeof(ActionListConverter))]
	public sealed class ActionList : List<Action>
	{
		private const string Delimiter = ";";

		public string SerializeCompact ()
		{
			return SerializeCompactActionList (this);
		}
		#region Static        

		public ActionList ()
		{
		}

		public ActionList (List<Action> actions) : base (actions)
		{
		}

		/// <summary>
		/// Null actions are skipped and an empty list gives an empty string; two actions read like
		/// "x = 1;y ++".
		/// </summary>
		public static string SerializeCompactActionList (List<Action> actionList)
		{
			if (actionList.Count > 0) {
				List<string> actionStrings = new List<string> ();
				foreach (Action action in actionList) {
					if (action != null) {
						string compactString = action.ToCompactString ();
						if (!string.IsNullOrEmpty (compactString)) {
							actionStrings.Add (compactString);
						}
					}
				}

				return string.Join (Delimiter, actionStrings.ToArray ());
			}

			return string.Empty;
		}

		/// <summary>
		/// Returns null, not an empty list, for null or empty input and when no piece parses.
		/// Unparseable pieces, such as the empty one after a trailing semicolon, are dropped.
		/// </summary>
		public static List<Action> DeserializeCompact (string jsonString)
		{
			if (string.IsNullOrEmpty (jsonString)) {
				return null;
			}

			ActionList result = new ActionList ();
			foreach (string actionString in jsonString.Split (new string[]{ Delimiter }, System.StringSplitOptions.None)) {
				Action action = Action.ParseFromCompactString (actionString);
				if (action != null) {
					result.Add (action);
				}
			}

			if (result.Count == 0) {
				return null;
			}
			return result;
		}


		#endregion
	}
}
