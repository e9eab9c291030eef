/*
 * Exercises the conversion and condition model with xUnit. CommonFunction parses a formula into a
 * function tree. It recognises linear forms as a factor and an offset that can be inverted, and
 * evaluates every other formula directly. GatedTrigger folds constant boolean expressions. Table
 * and TableRange map raw values to physical ones and back. The Raw helpers wrap a number in a
 * Value of the wanted base type, so each test feeds Calculate and Invert in the same way, and the
 * tests share no state.
 */
using System;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Model.Conditions;
using DE.Velmerix.UniConf.Base.Model.Functions;
using DE.Velmerix.UniConf.Base.Model.Trigger;
using Xunit;

namespace Tests
{
    public class ExpressionTests
    {
        /// <summary>
        /// Builds a Value whose CurrentValue is the boxed number as given, so the caller picks the
        /// CLR type (long, ulong or double) to match the base type.
        /// </summary>
        private static Value Raw(BaseType type, object number)
        {
            Value value = new Value(new VelmerixValueType(type));
            value.CurrentValue = number;
            return value;
        }

        /// <summary>
        /// Shorthand for a Decimal value holding a double, which is the input most tests use.
        /// </summary>
        private static Value Raw(double number)
        {
            return Raw(BaseType.Decimal, number);
        }

        [Fact]
        public void CommonFunction_LinearFormula_GivesFactorOffsetAndScalesBothWays()
        {
            CommonFunction function = new CommonFunction("2*X+3");

            Assert.True(function.FactorOffset);
            Assert.Equal(2.0, function.Factor);
            Assert.Equal(3.0, function.Offset);

            // An Integer input keeps its base type through the factor and offset: 2*5+3 gives 13
            // as a long, and inverting gives 5 again.
            Value physical = function.Calculate(Raw(BaseType.Integer, 5L));
            Assert.Equal(BaseType.Integer, physical.ValueType.BaseType);
            Assert.Equal(13L, physical.CurrentValue);
            Value raw = function.Invert(physical);
            Assert.Equal(5L, raw.CurrentValue);
            // A Decimal input is not rounded on the way back: (14-3)/2 gives 5.5.
            Assert.Equal(5.5, function.Invert(Raw(14.0)).CurrentValue);
        }

        [Theory]
        [InlineData("X1*0.1-40", 0.1, -40.0)]
        [InlineData("3-2*X", -2.0, 3.0)]
        [InlineData("X+3", 1.0, 3.0)]
        [InlineData("3-X", -1.0, 3.0)]
        [InlineData("2*X", 2.0, 0.0)]
        [InlineData("X/4", 0.25, 0.0)]
        [InlineData("-2*X+1", -2.0, 1.0)]
        [InlineData("X", 1.0, 0.0)]
        public void CommonFunction_LinearShapes_GiveFactorAndOffset(string formula, double factor, double offset)
        {
            CommonFunction function = new CommonFunction(formula);

            // CalculateFactorOffset is called explicitly here and reports whether the formula has
            // a linear shape. The cases cover a variable named X1, subtraction from a constant,
            // division and a leading minus, each traced at X=7; for example 7*0.1-40 gives -39.3.
            Assert.True(function.CalculateFactorOffset());
            Assert.Equal(factor, function.Factor, 12);
            Assert.Equal(offset, function.Offset, 12);
            Assert.Equal(factor * 7 + offset, (double)function.Calculate(Raw(7.0)).CurrentValue, 12);
        }

        [Theory]
        [InlineData("(X>>4)*0.5+1", 32.0, 2.0)]
        [InlineData("(X<<2)|1", 3.0, 13.0)]
        [InlineData("0x10&X ^ 3", 31.0, 19.0)]
        [InlineData("pow(X,2)+1", 3.0, 10.0)]
        [InlineData("exp(X-1)*2", 1.0, 2.0)]
        [InlineData("X%3", 7.0, 1.0)]
        [InlineData("(X+1)*2+3", 1.0, 7.0)]
        [InlineData("-(X+1)", 1.0, -2.0)]
        [InlineData("4/X", 5.0, 0.8)]
        public void CommonFunction_OtherFormulas_AreEvaluatedWithTheRawValue(string formula, double raw, double physical)
        {
            // None of these count as linear, including (X+1)*2+3, which is linear in value but not
            // recognised in that form. Traced through the first cases: 32>>4 is 2, then 2*0.5+1 is
            // 2; 16&31 is 16, then 16^3 is 19, so & binds before ^.
            CommonFunction function = new CommonFunction(formula);
            string tree = function.FunctionTree.ValueString;

            Assert.False(function.FactorOffset);
            Value result = function.Calculate(Raw(raw));
            // Evaluating a non-linear formula returns a Decimal whatever the input type.
            Assert.Equal(BaseType.Decimal, result.ValueType.BaseType);
            Assert.Equal(physical, (double)result.CurrentValue, 12);
            // the function tree keeps X for the next value
            Assert.Equal(tree, function.FunctionTree.ValueString);
        }

        [Fact]
        public void CommonFunction_Invert_WithoutFactorAndOffset_Throws()
        {
            CommonFunction function = new CommonFunction("X*X");

            // X*X has no factor and offset, so Invert has nothing to undo and is expected to
            // throw.
            Assert.Throws<InvalidOperationException>(() => function.Invert(Raw(4.0)));
        }

        [Theory]
        [InlineData("2*(X+1")]
        [InlineData("2*")]
        [InlineData("X $ 2")]
        public void CommonFunction_InvalidFormula_Throws(string formula)
        {
            // Each case fails at construction: an unclosed parenthesis, a missing operand, and an
            // unknown operator character.
            Assert.Throws<ArgumentException>(() => new CommonFunction(formula));
        }

        [Fact]
        public void GatedTrigger_ConstantConditions_FoldAsEvaluateSays()
        {
            GatedTrigger trigger = new GatedTrigger();
            // The string "False" is accepted as a constant and reads as false, as the expected
            // ValueString shows. The whole expression is (true && false) || !false, which is true.
            trigger.OnList = new OrExpression()
            {
                Left = new AndExpression() { Left = new ConstExpression() { Value = true }, Right = new ConstExpression() { Value = "False" } },
                Right = new Negation() { Expression = new ConstExpression() { Value = false } }
            };

            Assert.Equal("((True)&&(False))||(!(False))", trigger.OnList.ValueString);
            // OffList is read before OnList is evaluated, and it is expected to come out as the
            // opposite of OnList.
            Assert.Equal(false, ((ConstExpression)trigger.OffList.Evaluate()).Value);
            Assert.Equal(true, ((ConstExpression)trigger.OnList.Evaluate()).Value);
        }

        [Fact]
        public void GatedTrigger_ConditionOperand_StaysUnfolded()
        {
            CycleCondition condition = new CycleCondition();
            GatedTrigger trigger = new GatedTrigger();
            trigger.OnList = new AndExpression()
            {
                Left = new ConstExpression() { Value = condition },
                Right = new OrExpression() { Left = new ConstExpression() { Value = false }, Right = new ConstExpression() { Value = true } }
            };

            // Evaluating OffList keeps the condition operand in the result and wraps the
            // expression in a Negation.
            IExpression off = trigger.OffList.Evaluate();

            Assert.IsType<Negation>(off);
            Assert.True(off.Contains(condition));
            // the constant part folded
            Assert.Equal(true, ((ConstExpression)((AndExpression)trigger.OnList).Right).Value);
        }

        private static Table SampleTable(bool interpolated)
        {
            // Keys are added out of order (20, 0, 10), and the expected results show that lookups
            // do not depend on insertion order.
            Table table = new Table();
            table.Add(20, 150.0);
            table.Add(0, 0.0);
            table.Add(10, 100.0);
            table.Interpolated = interpolated;
            return table;
        }

        /// <summary>
        /// Without interpolation, 4 gives the entry of key 0 and 6 the entry of key 10, the nearer
        /// key. Inputs outside 0..20 take the end entries. With interpolation, 15 lies halfway
        /// between 100 and 150, giving 125.
        /// </summary>
        [Theory]
        [InlineData(false, 4.0, 0.0)]
        [InlineData(false, 6.0, 100.0)]
        [InlineData(false, -5.0, 0.0)]
        [InlineData(false, 25.0, 150.0)]
        [InlineData(true, 15.0, 125.0)]
        public void Table_Calculate_InsideAndAtTheEdges(bool interpolated, double raw, double physical)
        {
            Assert.Equal(physical, (double)SampleTable(interpolated).Calculate(Raw(raw)).CurrentValue, 12);
        }

        /// <summary>
        /// Inverting without interpolation maps 90 to 10, the key whose output is nearest. With
        /// interpolation, 125 goes back to 15 and the end value 150 goes back to 20.
        /// </summary>
        [Theory]
        [InlineData(false, 90.0, 10.0)]
        [InlineData(true, 125.0, 15.0)]
        [InlineData(true, 150.0, 20.0)]
        public void Table_Invert_FindsTheInput(bool interpolated, double physical, double raw)
        {
            Assert.Equal(raw, (double)SampleTable(interpolated).Invert(Raw(physical)).CurrentValue, 12);
        }

        [Fact]
        public void Table_VerbalTextOutput_LeavesTheValue()
        {
            // A verbal table's outputs are texts, so Calculate hands back the very same Value
            // object rather than a converted one.
            Table table = new Table() { Verbal = true };
            table.Add(0, "off");
            table.Add(1, "on");
            Value raw = Raw(BaseType.Unsigned, 1UL);

            Assert.Same(raw, table.Calculate(raw));
        }

        /// <summary>
        /// Range texts that parse as numbers become the physical value: 9 in 0..9 gives 1, and 10
        /// in 10..19 gives 2.5. The input 9.5 falls between ranges and 25 hits the text "high", and
        /// both pass through unchanged.
        /// </summary>
        [Theory]
        [InlineData(9.0, 1.0)]
        [InlineData(10.0, 2.5)]
        [InlineData(9.5, 9.5)]
        [InlineData(25.0, 25.0)]
        public void TableRange_Calculate_InsideAndAtTheEdges(double raw, double physical)
        {
            TableRange table = new TableRange();
            table.Add(0, 9, "1");
            table.Add(10, 19, "2.5");
            table.Add(20, 29, "high");

            Assert.Equal(physical, (double)table.Calculate(Raw(raw)).CurrentValue);
        }

        [Fact]
        public void TableRange_Invert_GivesTheLowerBorder()
        {
            TableRange table = new TableRange();
            table.Add(0, 9, "1");
            table.Add(10, 19, "2.5");

            // Invert returns the lower border of the range whose text matches, so 2.5 goes back to
            // 10. It also accepts an Integer input: 1 gives 0.0.
            Assert.Equal(10.0, table.Invert(Raw(2.5)).CurrentValue);
            Assert.Equal(0.0, table.Invert(Raw(BaseType.Integer, 1L)).CurrentValue);
        }
    }
}
