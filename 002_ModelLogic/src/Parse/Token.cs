/*
 * Turns compact expression text into a token tree and then into a Condition. Parse first splits
 * the text into literal and operator tokens through a fixed series of passes and nests bracket
 * groups with PushBracketsToStack. It then drops empty tokens and wraps operand-operator-operand
 * triples into RootOperation nodes, one precedence rank per pass. GetCondition walks the result,
 * mapping RootOperation nodes to Operations and literals to constants or keys. A group of any
 * other shape becomes an Error operation that evaluates to 0.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Model.Logic.Parse
{
	public class Token
	{
		#region Types

		public
		enum Type
		{
			Empty,
			Literal,
			RootOperation,
			OpenBracket,
			CloseBracket,
			Space,
			Addition,
			Substraction,
			Multiplication,
			Division,
			And,
			Or,
			Xor,
			More,
			EMore,
			Less,
			ELess,
			Equal,
			NonEqual,
		}

		#endregion

		private Type TypeInfo = Type.Literal;
		private string Value = string.Empty;

		public List<Token> childrens = new List<Token> ();

		/// <summary>
		/// The Condition overload is chosen by argument type: "12" becomes constant 12, "hp"
		/// becomes key hp, and an empty value becomes constant 0.
		/// </summary>
		public Condition GetCondition ()
		{
			if (IsOperation ()) {
				return new Condition (GetOperation ());
			}
			// A negative number is never one literal here: "-5" is split into a minus token and
			// "5", and becomes 0 - 5.
			int constValue;
			if (TryGetValue (out constValue)) {
				return new Condition (constValue);
			}
			return new Condition (GetKey ());
		}

		public string GetKey ()
		{
			return Value;
		}

		public bool TryGetValue (out int constValue)
		{
			if (string.IsNullOrEmpty (Value)) {
				constValue = 0;
				return true;
			}
			return int.TryParse (Value, out constValue);
		}

		public Operation GetOperation ()
		{
			// Only a group of exactly three children, with an operator in the middle, forms a
			// binary operation. Any other shape falls through to Error below.
			if (childrens.Count == 3 && childrens [0].CanReturnValue () && childrens [2].CanReturnValue ()) {
				Condition conditionLeft = childrens [0].GetCondition ();
				Condition conditionRight = childrens [2].GetCondition ();
				switch (childrens [1].TypeInfo) {
				case Type.Addition:
					return new Operation (conditionLeft, conditionRight, Operation.Type.Addition);
				case Type.Substraction:
					return new Operation (conditionLeft, conditionRight, Operation.Type.Substraction);
				case Type.Multiplication:
					return new Operation (conditionLeft, conditionRight, Operation.Type.Multiplication);
				case Type.Division:
					return new Operation (conditionLeft, conditionRight, Operation.Type.Division);
				case Type.And:
					return new Operation (conditionLeft, conditionRight, Operation.Type.And);
				case Type.Or:
					return new Operation (conditionLeft, conditionRight, Operation.Type.Or);
				case Type.Xor:
					return new Operation (conditionLeft, conditionRight, Operation.Type.Xor);
				case Type.More:
					return new Operation (conditionLeft, conditionRight, Operation.Type.More);					
				case Type.EMore:
					return new Operation (conditionLeft, conditionRight, Operation.Type.EMore);
				case Type.Less:
					return new Operation (conditionLeft, conditionRight, Operation.Type.Less);
				case Type.ELess:
					return new Operation (conditionLeft, conditionRight, Operation.Type.ELess);
				case Type.Equal:
					return new Operation (conditionLeft, conditionRight, Operation.Type.Equal);
				case Type.NonEqual:
					return new Operation (conditionLeft, conditionRight, Operation.Type.NonEqual);
				}
			}

			// A minus followed by one operand, as in "(-x)", becomes 0 - x.
			if (childrens.Count == 2 && childrens [0].TypeInfo == Type.Substraction && childrens [1].CanReturnValue ()) {
				return new Operation (new Condition (), childrens [1].GetCondition (), Operation.Type.Substraction);
			}

			return new Operation (null, null, Operation.Type.Error);
		}

		private bool CanReturnValue ()
		{
			return TypeInfo == Type.RootOperation || TypeInfo == Type.Literal;
		}

		public bool IsOperation ()
		{
			return TypeInfo == Type.RootOperation;
		}

        
		public static Token Parse (string expression)
		{         
			List<Token> tokenList = new List<Token> ();
			tokenList.Add (new Token{ Value = expression });
			// Each ParseTokens pass splits only tokens that are still literal, so longer tags come
			// before their prefixes: ">=" before ">" and "=", and "==" before "=". The space pass
			// turns blanks into Empty tokens. "and", "or" and "xor" then match only whole words,
			// ignoring case, so a key such as "android" stays a key.
			Token rootToken = PushBracketsToStack (ParseLiteralTokens (ParseLiteralTokens (ParseLiteralTokens (ParseTokens (ParseTokens (ParseTokens (ParseTokens (ParseTokens (ParseTokens (ParseTokens (ParseTokens (ParseTokens (ParseTokens (ParseTokens (ParseTokens (ParseTokens (ParseTokens (ParseTokens (ParseTokens (ParseTokens (tokenList, "(", Type.OpenBracket), ")", Type.CloseBracket), "+", Type.Addition), "-", Type.Substraction), "*", Type.Multiplication), "%", Type.Division), ">=", Type.EMore), "=>", Type.EMore), "<=", Type.ELess), "=<", Type.ELess), "==", Type.Equal), "<>", Type.NonEqual), "!=", Type.NonEqual), "=", Type.Equal), "<", Type.Less), ">", Type.More), " ", Type.Empty), "and", Type.And), "or", Type.Or), "xor", Type.Xor));     
			rootToken.RemoveEmpty ();
			// Each pass binds adjacent pairs left to right, so earlier passes bind tighter:
			// "a+b*c" groups b*c first. Operators of one rank share a pass, so "a-b+c" reads as
			// (a-b)+c.
			rootToken.PushOperandPairsOnTop (Type.Multiplication, Type.Division);
			rootToken.PushOperandPairsOnTop (Type.Addition, Type.Substraction);
			// Each comparison has its own pass, so "a>b=c" reads as (a>b)=c. And binds tighter
			// than Or, which binds tighter than Xor, so "a or b and c" reads as a or (b and c).
			rootToken.PushOperandPairsOnTop (Type.More);
			rootToken.PushOperandPairsOnTop (Type.EMore);
			rootToken.PushOperandPairsOnTop (Type.Less);
			rootToken.PushOperandPairsOnTop (Type.ELess);
			rootToken.PushOperandPairsOnTop (Type.Equal);
			rootToken.PushOperandPairsOnTop (Type.NonEqual);

			rootToken.PushOperandPairsOnTop (Type.And);
			rootToken.PushOperandPairsOnTop (Type.Or);
			rootToken.PushOperandPairsOnTop (Type.Xor);

			// Removes single-child wrappers left by brackets and the root; a lone literal takes their place.
			rootToken.CutExtraLeafs ();
			return rootToken;
		}

		public override string ToString ()
		{
			string result = "[" + (TypeInfo == Type.Literal ? ("\"" + Value + "\"") : GetShortString (TypeInfo));
			if (childrens.Count > 0) {
				result += "(";
				foreach (var token in childrens) {
					result += token.ToString ();
				}
				result += ")";
			}
			return result + "]";
		}

		/// <summary>
		/// After a removal the index steps back so that the child shifted into that slot is still
		/// checked.
		/// </summary>
		public void RemoveEmpty ()
		{
			for (int i = 0; i < childrens.Count; ++i) {
				childrens [i].RemoveEmpty ();
				if (childrens [i].TypeInfo == Type.Empty) {
					childrens.RemoveAt (i);
					--i;
				}
			}
		}

		public void PushOperandPairsOnTop (params Type[] tokenTypes)
		{
			for (int i = 0; i < childrens.Count; ++i) {
				if (childrens [i].TypeInfo == Type.RootOperation) {
					childrens [i].PushOperandPairsOnTop (tokenTypes);
				}
				if (System.Array.IndexOf (tokenTypes, childrens [i].TypeInfo) >= 0 && CanUse (i - 1) && CanUse (i + 1)) {
					Token left = childrens [i - 1];
					Token operation = childrens [i];
					Token right = childrens [i + 1];
					// The right operand is handled now because the loop moves past it once it is
					// wrapped; the left one was visited in its own slot.
					right.PushOperandPairsOnTop (tokenTypes);
					childrens [i - 1] = new Token {TypeInfo = Type.RootOperation, childrens = new List<Token> () {left, operation, right} };
					childrens.RemoveAt (i + 1);
					childrens.RemoveAt (i);
					// The three children collapse into one at i - 1. Stepping back makes the next
					// look land on the following operator, whose left neighbour is the new group.
					--i;
				}
			}
		}

		private bool CanUse (int id)
		{
			if (id < 0 || id >= childrens.Count) {
				return false;
			}
			// Operator tokens are never operands, so in "a++b" neither plus pairs and the group
			// ends as Error.
			return childrens [id].TypeInfo == Type.Literal || childrens [id].TypeInfo == Type.RootOperation;
		}

		private string GetShortString (Type type)
		{
			switch (type) {
			case Type.Empty:
				return string.Empty;
			case Type.Literal:
				return string.Empty;
			case Type.RootOperation:
				return string.Empty;
			case Type.OpenBracket:
				return "(";
			case Type.CloseBracket:
				return ")";
			case Type.Space:
				return " ";
			case Type.Addition:
				return "+";
			case Type.Substraction:
				return "-";
			case Type.Multiplication:
				return "*";
			case Type.Division:
				return "%";
			case Type.And:
				return " and ";
			case Type.Or:
				return " or ";
			case Type.Xor:
				return " xor ";
			case Type.More:
				return ">";
			case Type.EMore:
				return ">=";
			case Type.Less:
				return "<";
			case Type.ELess:
				return "<=";
			case Type.Equal:
				return "==";
			case Type.NonEqual:
				return "!=";
			default:
				return string.Empty;			
			}
		}

		public void CutExtraLeafs ()
		{
			// A group holding one value-bearing child takes over that child's type, value and
			// children, repeating as needed; the root of "((x))" ends as literal x.
			if (childrens.Count == 1 && childrens [0].CanReturnValue ()) {
				TypeInfo = childrens [0].TypeInfo;
				Value = childrens [0].Value;
				childrens = childrens [0].childrens;
				CutExtraLeafs ();
			}
			foreach (var child in childrens) {
				child.CutExtraLeafs ();
			}
		}

		/// <summary>
		/// The opening bracket token itself becomes the container for what follows. A closing
		/// bracket is added to its group as Empty before the group is popped. An extra ")" logs an
		/// error and stays at the root, and an unclosed "(" keeps the rest of the text inside it.
		/// </summary>
		private static Token PushBracketsToStack (List<Token> tokens)
		{
			Stack<Token> containers = new Stack<Token> ();
			Token root = new Token{ TypeInfo = Type.RootOperation };
			containers.Push (root);
			for (int i = 0; i < tokens.Count; ++i) {
				containers.Peek ().childrens.Add (tokens [i]);
				if (tokens [i].TypeInfo == Type.OpenBracket) {
					tokens [i].TypeInfo = Type.RootOperation;
					containers.Push (tokens [i]);
				}
				if (tokens [i].TypeInfo == Type.CloseBracket) {
					tokens [i].TypeInfo = Type.Empty;
					if (containers.Count > 1) {
						containers.Pop ();
					} else {
						Debug.LogError ("Too many close brackets");
					}
				}
			}
			return root;
		}

		private static List<Token> ParseTokens (List<Token> tokens, string tag, Type type)
		{
			List<Token> result = new List<Token> ();
			foreach (var token in tokens) {
				string buffer = "";
				if (token.TypeInfo != Type.Literal) {
					result.Add (token);
				} else {             
					// Matching is exact and case-sensitive. On a match the pending text is flushed
					// as a literal, the operator token is added and i skips the rest of the tag,
					// so "x>=5" with ">=" gives x, EMore, 5.
					for (int i = 0; i < token.Value.Length; ++i) {
						bool check = true;
						int j = 0;
						for (; j < tag.Length; ++j) {
							if (i + j >= token.Value.Length || token.Value [i + j] != tag [j]) {
								check = false;
								break;
							}
						}
						if (check) {
							i += j - 1;
							if (!string.IsNullOrEmpty (buffer)) {
								result.Add (new Token () { Value = buffer });
							}
							result.Add (new Token () { TypeInfo = type });
							buffer = "";
						} else {
							buffer += token.Value [i].ToString ();
						}
					}
					if (!string.IsNullOrEmpty (buffer)) {
						result.Add (new Token () { Value = buffer });
					}
				}
			}
			return result;
		}

		private static List<Token> ParseLiteralTokens (List<Token> tokens, string tag, Type type)
		{
			foreach (var token in tokens) {
				// Keyword tokens are changed in place and their text cleared, so the later keyword
				// passes skip them.
				if (token.TypeInfo == Type.Literal && token.Value.ToLower () == tag.ToLower ()) {
					token.TypeInfo = type;
					token.Value = "";
				}
			}
			return tokens;
		}
	}
}
