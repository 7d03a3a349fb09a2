/*
 * Tests for the expression and action language cover three parts. Condition parses compact strings
 * into expressions evaluated against an IContainer. Action and ActionList parse assignments that
 * change that container. Both are written back as compact strings, including when stored as JSON.
 * Every case runs against Abc, where a, b and c are 1, 2 and 3, so each result can be worked out
 * by hand.
 */
using System;
using System.Collections.Generic;
using Model.Logic;
using Newtonsoft.Json;
using Xunit;
using Action = Model.Logic.Action;

public class ModelLogicTests
{
    // Unknown keys read as 0: Process reads its value by key even for "c++", whose value is "".
    private class Values : Dictionary<string, int>, IContainer
    {
        /// <summary>
        /// Reads go through TryGetValue because the base Dictionary indexer throws on a missing
        /// key. Writes pass straight to the base, adding or replacing the key.
        /// </summary>
        public new int this[string key] { get => TryGetValue(key, out var value) ? value : 0; set => base[key] = value; }
    }

    /// <summary>
    /// The shape of a stored rule: JSON fields when and then, each written as one compact string.
    /// </summary>
    private class Rule
    {
        public Condition when;
        public ActionList then;
    }

    private static Values Abc() => new Values { ["a"] = 1, ["b"] = 2, ["c"] = 3 };

    private static int Eval(string expression) => Condition.FromCompactString(expression).GetValue(Abc());

    /// <summary>
    /// Worked cases: a+b*c is 1 + 2 * 3 = 7. 10-3+2 groups from the left to give 9. a-(b-c) is 1 -
    /// (2 - 3) = 2. b*(-c) shows a unary minus giving -6.
    /// </summary>
    [Theory]
    [InlineData("a+b*c", 7)]
    [InlineData("10-3+2", 9)]
    [InlineData("8%2*2", 8)]
    [InlineData("(a+b)*c", 9)]
    [InlineData("a-(b-c)", 2)]
    [InlineData("b*(-c)", -6)]
    [InlineData("2*(1+2*3)", 14)]
    [InlineData("c", 3)]
    [InlineData("(7)", 7)]
    [InlineData("a+(b)", 3)]
    public void ArithmeticKeepsPrecedenceOrderAndBrackets(string expression, int expected)
    {
        Assert.Equal(expected, Eval(expression));
    }

    /// <summary>
    /// Results are 1 or 0. a xor b is 0 because a and b are both nonzero. Keywords match in any
    /// case, and =&gt;, =&lt;, ==, = and &lt;&gt; are accepted beside &gt;=, &lt;= and !=.
    /// </summary>
    [Theory]
    [InlineData("a>0 and b<3", 1)]
    [InlineData("a>b or b>=2", 1)]
    [InlineData("a xor b", 0)]
    [InlineData("a XOR 0", 1)]
    [InlineData("a-b or 0", 0)]
    [InlineData("c<=c and b=>a and a=<b", 1)]
    [InlineData("c=3 and c==3", 1)]
    [InlineData("a!=b and a<>b", 1)]
    public void LogicAndComparisonGiveOneOrZero(string expression, int expected)
    {
        Assert.Equal(expected, Eval(expression));
    }

    [Theory]
    [InlineData("a+")]
    [InlineData("a b")]
    public void MalformedExpressionGivesError(string expression)
    {
        // An operator with nothing after it, or two operands side by side, gives a condition whose
        // compact string contains Err and whose value is 0.
        var condition = Condition.FromCompactString(expression);
        Assert.Contains("Err", condition.ToCompactString());
        Assert.Equal(0, condition.GetValue(Abc()));
    }

    [Theory]
    [InlineData("a-(b-c)")]
    [InlineData("12%(c%b)")]
    [InlineData("c>(b>a)")]
    [InlineData("10-3+2")]
    [InlineData("a-(b-c+a)")]
    [InlineData("(a or b) and c")]
    public void CompactStringReadsBackToSameValue(string expression)
    {
        // One round trip must settle: the reparsed condition prints the same string and gives the
        // same value.
        var once = Condition.FromCompactString(expression);
        var twice = Condition.FromCompactString(once.ToCompactString());
        Assert.Equal(once.GetValue(Abc()), twice.GetValue(Abc()));
        Assert.Equal(once.ToCompactString(), twice.ToCompactString());
    }

    [Fact]
    public void JsonStoresConditionAndActionsAsCompactStrings()
    {
        var rule = new Rule { when = Condition.FromCompactString("a-(b-c)"), then = new ActionList(ActionList.DeserializeCompact("c+=b;a++")) };
        var json = JsonConvert.SerializeObject(rule);
        // Conditions print fully bracketed, and actions print with spaces around the operator,
        // joined by ';'.
        Assert.Equal("{\"when\":\"(a-(b-c))\",\"then\":\"c += b;a ++\"}", json);

        var back = JsonConvert.DeserializeObject<Rule>(json);
        var values = Abc();
        back.then.ForEach(action => action.Process(values));
        // Actions run in order on the same values: c += b makes c 5, then a++ makes a 2. The
        // condition is 2 against fresh values.
        Assert.Equal((2, 5, 2), (back.when.GetValue(Abc()), values["c"], values["a"]));

        // Empty strings read back as null, not as an empty condition or list.
        var empty = JsonConvert.DeserializeObject<Rule>("{\"when\":\"\",\"then\":\"\"}");
        Assert.Null(empty.when);
        Assert.Null(empty.then);
    }

    /// <summary>
    /// In an action, = assigns, while in a condition it compares. c/=2 gives 1 because 3 / 2 drops
    /// its remainder.
    /// </summary>
    [Theory]
    [InlineData("c=5", 5)]
    [InlineData("c=b", 2)]
    [InlineData("c += 5", 8)]
    [InlineData("c+=b", 5)]
    [InlineData("c-=5", -2)]
    [InlineData("c-=b", 1)]
    [InlineData("c*=5", 15)]
    [InlineData("c*=b", 6)]
    [InlineData("c/=2", 1)]
    [InlineData("c/=a", 3)]
    [InlineData("c++", 4)]
    [InlineData("c--", 2)]
    public void ActionChangesItsItem(string action, int expected)
    {
        var values = Abc();
        Action.ParseFromCompactString(action).Process(values);
        Assert.Equal(expected, values["c"]);
    }

    [Fact]
    public void DivisionByZeroThrows()
    {
        // A zero divisor throws DivideByZeroException instead of giving 0, as a malformed
        // expression does.
        Assert.Throws<DivideByZeroException>(() => Eval("a%0"));
        Assert.Throws<DivideByZeroException>(() => Action.ParseFromCompactString("c/=0").Process(Abc()));
    }

    [Fact]
    public void RenamingReplacesEveryMatchingKey()
    {
        var condition = Condition.FromCompactString("a+a*(c-a)");
        // Every a, including those inside brackets, becomes b, and the call returns true. With no
        // z in the condition it returns false.
        Assert.True(condition.IsCanReplaceRecursive("a", "b"));
        Assert.Equal("(b+(b*(c-b)))", condition.ToCompactString());
        Assert.False(condition.IsCanReplaceRecursive("z", "a"));
    }
}
