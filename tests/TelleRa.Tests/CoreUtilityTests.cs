/*
 * Checks helpers that need no database: the expression parser's postfix tokens and its refusals,
 * CSV line writing, HSL colour conversion, the saving and reloading of workflow line
 * configurations, operand comparison and range validation. Each test builds its inputs inline and
 * asserts directly on the helper's result.
 */
using System;
using System.Drawing;
using System.IO;
using TelleRa.DotNet;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Workflow;
using Xunit;

namespace TelleRa.Tests
{
	public class CoreUtilityTests
	{
		[Fact]
		public void ExpressionIsParsedToReversePolishTokens()
		{
			TelleRa.DotNet.RPNParser.RPNParser parser = new TelleRa.DotNet.RPNParser.RPNParser();
			// Tokens come out one per line in postfix order. In 1 + {S:Qty} * 3 the multiplication
			// binds tighter, so "{S:Qty} 3 *" forms before the final +.
			Assert.Equal("1\n{S:Qty}\n3\n*\n+", parser.GetTokens("1 + {S:Qty} * 3", false));
			// With the second argument true the expression is parsed as logical. OR comes out as
			// ||, a single = comes out as ==, and the quoted "a b" stays one token, quotes and
			// space included.
			Assert.Equal("{S:Qty}\n5\n>=\n{S:Name}\n\"a b\"\n==\n||", parser.GetTokens("{S:Qty} >= 5 OR {S:Name} = \"a b\"", true));
		}

		/// <summary>
		/// The first three cases fail in either mode: an unclosed bracket, a trailing operator, and
		/// two operands with no operator between them. A plain arithmetic expression is refused
		/// when a logical one is required. So is an AND whose left side is a bare step value.
		/// </summary>
		[Theory]
		[InlineData("({S:Qty} + 1", false)]
		[InlineData("{S:Qty} +", false)]
		[InlineData("{S:Qty} 5", false)]
		[InlineData("{S:Qty} + 1", true)]
		[InlineData("{S:Qty} AND 1 > 0", true)]
		public void MalformedExpressionIsRefused(string Expression, bool Logical)
		{
			Assert.ThrowsAny<Exception>(() => new TelleRa.DotNet.RPNParser.RPNParser().TestExpression(Expression, Logical));
		}

		[Fact]
		public void CSVLineQuotesCommaAndQuote()
		{
			string file = Path.GetTempFileName();
			try
			{
				// The first writer quotes its fields. "a,b" keeps its comma inside quotes, and the
				// quotes inside "say "hi"" are doubled.
				MFCSVUtility csv = new MFCSVUtility(file, true, true);
				csv.WriteValuesAsLine(new string[] { "a,b", "say \"hi\"", "c" }, true);
				csv.Close();
				// The second writer adds a line to the same file, since the expected text holds
				// both lines. Its fields are tab-separated and not quoted.
				csv = new MFCSVUtility(file, false, false);
				csv.WriteValuesAsLine(new string[] { "a,b", "c" }, false);
				csv.Close();
				Assert.Equal("\"a,b\",\"say \"\"hi\"\"\",c\r\na,b\tc", File.ReadAllText(file));
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void HSLColorRoundTrips()
		{
			// Alpha 200 is part of the round trip, because ToArgb compares all four channels.
			Color color = Color.FromArgb(200, 30, 120, 90);
			MFHSLColor hsl = new MFHSLColor(color);
			Assert.Equal(color.ToArgb(), hsl.ToRGB().ToArgb());
			// Scaling luminosity by 0.8 must give a colour that GetLuminosity rates darker than
			// the original.
			hsl.Luminosity = hsl.Luminosity * 0.8;
			Assert.True(MFHSLColor.GetLuminosity(hsl.ToRGB()) < MFHSLColor.GetLuminosity(color));
		}

		[Fact]
		public void WorkflowConfigIsSavedAndLoadedBack()
		{
			// GetConfig(null) yields a default config.
			CommentConfig config = CommentConfig.GetConfig(null);
			config.Comment = "Check {S:Qty}";
			config.BackgroundColor = Color.FromArgb(255, 10, 20, 30);
			config.Bold = true;
			CommentConfig loaded = CommentConfig.GetConfig(config.SaveToBytes());
			Assert.Equal("Check {S:Qty}", loaded.Comment);
			Assert.Equal(Color.FromArgb(255, 10, 20, 30).ToArgb(), loaded.BackgroundColor.ToArgb());
			// TextColor was never set, so after reloading it reads as black.
			Assert.Equal(Color.Black.ToArgb(), loaded.TextColor.ToArgb());
			Assert.True(loaded.Bold);
		}

		[Fact]
		public void WorkflowConfigKeepsEntriesOfMixedValuesAndCriteria()
		{
			// One entry list holds mixed values: a bool, a Color and null. Each GetEntry returns
			// the property type, the step name and the value, in that order.
			ChangePropertiesConfig properties = ChangePropertiesConfig.GetConfig(null);
			properties.AddEntry(TelleRa.Workflow.PropertyType.Visible, "Qty", true);
			properties.AddEntry(TelleRa.Workflow.PropertyType.BackColor, "Qty", Color.Red);
			properties.AddEntry(TelleRa.Workflow.PropertyType.Caption, "Name", null);
			ChangePropertiesConfig loadedProperties = ChangePropertiesConfig.GetConfig(properties.SaveToBytes());
			Assert.Equal(3, loadedProperties.Count);
			Assert.Equal(new object[] { TelleRa.Workflow.PropertyType.Visible, "Qty", true }, loadedProperties.GetEntry(0));
			// The Color is compared by ARGB, because Color equality also compares whether the
			// colour was named.
			Assert.Equal(Color.Red.ToArgb(), ((Color)loadedProperties.GetEntry(1)[2]).ToArgb());
			Assert.Null(loadedProperties.GetEntry(2)[2]);

			// A grid config nests a criteria object and a column list. A connection that was never
			// set must load back as null.
			PopulateGridConfig grid = PopulateGridConfig.GetConfig(null);
			grid.QueryMode = PopGrid_QueryMode.Database;
			grid.SearchCriteria = new MFCriteria(null, "MF_USER", "ID", "==", "{S:ID}");
			grid.GridColumns.Add("Login");
			PopulateGridConfig loadedGrid = PopulateGridConfig.GetConfig(grid.SaveToBytes());
			Assert.Equal("MF_USER", loadedGrid.SearchCriteria.ObjectName);
			Assert.Equal(new string[] { "Login" }, loadedGrid.GridColumns);
			Assert.Null(loadedGrid.ExternalConnection);
		}

		/// <summary>
		/// Values arrive as strings and are compared by the given type. As doubles, 10 equals 10.0.
		/// As strings, 10 &gt; 9 is false, because text order puts 1 before 9. CONTAINS and
		/// ENDSWITH ignore case, and BEGINSWITH fails because Main Street starts with Main. A 1
		/// compared with True under &lt;= is expected to hold.
		/// </summary>
		[Theory]
		[InlineData("10", "==", "10.0", ColumnDataType.MF_Double, true)]
		[InlineData("10", "!=", "9", ColumnDataType.MF_Integer, true)]
		[InlineData("10", ">", "9", ColumnDataType.MF_Integer, true)]
		[InlineData("10", ">", "9", ColumnDataType.MF_String, false)]
		[InlineData("2024-03-01", ">=", "2024-03-01", ColumnDataType.MF_DateTime, true)]
		[InlineData("2024-02-28", "<", "2024-03-01", ColumnDataType.MF_DateTime, true)]
		[InlineData("1", "<=", "True", ColumnDataType.MF_Boolean, true)]
		[InlineData("Main Street", "CONTAINS", "street", ColumnDataType.MF_String, true)]
		[InlineData("Main Street", "BEGINSWITH", "street", ColumnDataType.MF_String, false)]
		[InlineData("Main Street", "ENDSWITH", "STREET", ColumnDataType.MF_String, true)]
		public void OperandCompareBranches(string Value1, string Operator, string Value2, ColumnDataType DataType, bool Expected)
		{
			Assert.Equal(Expected, MFOperandCompare.Compare(Value1, Value2, Operator, DataType));
		}

		[Fact]
		public void OperandCompareRefusesUnknownOperatorAndShowsCondition()
		{
			// "=>" is not among the operators the comparer accepts, so it throws.
			Assert.ThrowsAny<Exception>(() => MFOperandCompare.Compare("a", "b", "=>", ColumnDataType.MF_String));
			// TextForm renders the condition as If, then the left side, the operator and the right
			// side.
			Assert.Equal("If {S:Qty} >= 5", new MFOperandCompare("{S:Qty}", "5", ">=").TextForm);
		}

		[Fact]
		public void RangeCheckRefusesValuesOutsideTheBounds()
		{
			// The bounds are inclusive: 10 against a maximum of 10 passes, while 4 below the
			// minimum of 5 throws.
			TelleRa.DotNet.AppRuntime.ResultValue min = new TelleRa.DotNet.AppRuntime.ResultValue("5", TelleRa.AppRuntime.ResultType.Integer);
			TelleRa.DotNet.AppRuntime.ResultValue max = new TelleRa.DotNet.AppRuntime.ResultValue("10", TelleRa.AppRuntime.ResultType.Integer);
			Utility.ValidateRange(new TelleRa.DotNet.AppRuntime.ResultValue("10", TelleRa.AppRuntime.ResultType.Integer), min, max);
			Assert.ThrowsAny<Exception>(() => Utility.ValidateRange(new TelleRa.DotNet.AppRuntime.ResultValue("4", TelleRa.AppRuntime.ResultType.Integer), min, max));
			// With a null minimum, 11 above the maximum still throws.
			Assert.ThrowsAny<Exception>(() => Utility.ValidateRange(new TelleRa.DotNet.AppRuntime.ResultValue("11", TelleRa.AppRuntime.ResultType.Integer), null, max));
		}
	}
}
