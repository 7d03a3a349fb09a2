/*
 * Combines two Condition operands with one operator into an integer. Comparisons and logical
 * operators yield 1 or 0 and treat positive values as true. Conditions and Operations nest into a
 * tree that GetResult evaluates bottom-up against an IContainer. ToCompactString writes the
 * Token.Parse syntax, while ToString writes a fully bracketed form.
 */
using Newtonsoft.Json;

using System;
using UnityEngine;
using Newtonsoft.Json.Converters;

namespace Model.Logic
{
	public sealed class Operation
	{
		[JsonProperty ("a")]
		public Condition OperatorA { get; private set;}

		[JsonProperty ("b")]
		public Condition OperatorB{ get; private set;}

		[JsonProperty ("operator"), JsonConverter (typeof(StringEnumConverter))]
		private Type Operator{ get; set;}
		#region Types

		public enum Type
		{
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
			Error,
		}

		#endregion

		public int GetResult (IContainer container)
		{
			// Both operands are evaluated before the switch, so And and Or never short-circuit.
			// Division truncates, so "7%2" gives 3, and a zero divisor throws.
			int a = OperatorA.GetValue (container);
			int b = OperatorB.GetValue (container);
			switch (Operator) {
				
			case Type.Addition:
				return a + b;
			case Type.Substraction:
				return a - b;
			case Type.Multiplication:
				return a * b;
			case Type.Division:
				return a / b;
			case Type.And:
				return (a > 0 && b > 0) ? 1 : 0;
			case Type.Or:
				return (a > 0 || b > 0) ? 1 : 0;
			case Type.Xor:
				return (a > 0 ^ b > 0) ? 1 : 0;
			case Type.More:
				return a > b ? 1 : 0;
			case Type.EMore:
				return a >= b ? 1 : 0;
			case Type.Less:
				return a < b ? 1 : 0;
			case Type.ELess:
				return a <= b ? 1 : 0;
			case Type.Equal:
				return a == b ? 1 : 0;
			case Type.NonEqual:
				return a != b ? 1 : 0;						
			default:
				// Error, which Token builds for a group it cannot read, ends here with 0.
				Debug.LogError ("Operator " + Operator + " does not implemented");
				return 0;
			}
		}

		/// <summary>
		/// Brackets are left out only when the parent has the same operator, so "a+b+c" round-trips
		/// flat, while a different child operator is wrapped, e.g. "(a+b)*c". A right operand keeps
		/// them unless the operator is +, *, and, or, xor, so "a-(b-c)" stays grouped.
		/// </summary>
		public string ToCompactString (Operation.Type parentOperation = Type.And)
		{
			// This relies on enum order, where the members before More are the arithmetic and
			// logical operators. Of those, only Addition, Multiplication, And, Or and Xor reach
			// the right operand; the rest pass Error, which no real child operator matches.
			Type parentB = (Operator != Type.Substraction && Operator != Type.Division && Operator < Type.More) ? Operator : Type.Error;
			if (parentOperation == Operator) {
				return string.Format ("{0}{1}{2}", OperatorA.ToCompactString (Operator), GetShortString (Operator), OperatorB.ToCompactString (parentB));
			} else {
				return string.Format ("({0}{1}{2})", OperatorA.ToCompactString (Operator), GetShortString (Operator), OperatorB.ToCompactString (parentB));
			}
		}

		public Operation (Condition a = null, Condition b = null, Type operatorType = Type.Addition)
		{			
			Operator = operatorType;
			// Missing operands become constant 0, which turns a leading minus such as "-x" into 0
			// - x.
			OperatorA = a ?? new Condition ();
			OperatorB = b ?? new Condition ();
		}

		public bool IsValid (IContainer container)
		{         
			return GetResult (container) > 0;
		}

		private string GetShortString (Type type)
		{
			switch (type) {
			case Type.Addition:
				return "+";
			case Type.Substraction:
				return "-";
			case Type.Multiplication:
				return "*";
			case Type.Division:
				// "%" is the symbol Token.Parse reads as Division. The spaces around and/or/xor
				// are needed because Token only recognises those words when they stand apart.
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
				return "=";
			case Type.NonEqual:
				return "!=";
			case Type.Error:
				return " Err ";
			default:
				return string.Empty;			
			}
		}

		public override string ToString ()
		{
			return string.Format ("({0}{1}{2})", OperatorA, GetShortString (Operator), OperatorB);
		}
	}
}
