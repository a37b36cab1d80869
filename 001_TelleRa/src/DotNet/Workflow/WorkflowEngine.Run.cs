/*
 * Runs an event's lines by index: each line either moves the index itself (If branches, For Each
 * loops, Stop, End) or runs as a built-in or host function whose returned operation picks the next
 * line. Block boundaries are found at each jump by scanning line IDs with a nesting depth, forward
 * for an end and backward for a start. Conditions are either a list of comparisons or a postfix
 * token list evaluated on a stack. Both kinds use Compare to choose a numeric, date, boolean or
 * text comparison.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Workflow
{
    /// <summary>
    /// Running the lines of one event: the branching lines (If, Else If, Else, End If, Go To If,
    /// For Each with its Go To, Continue and Stop, Stop) steer the run here, the built-in functions
    /// run in BuiltInFunctions, and any other function runs on the host that has it.
    /// </summary>
    public partial class WorkflowEngine
    {
        const string ForEachBreakID = "{ABB2E5E4-E8EE-4a4d-884C-A0F5E40D1E73}";
        static readonly string[] ifStart = { "*IF" };
        /// <summary>
        /// End If and Go To If both close an If block for the scans; only Go To If also sends the
        /// run back to its *IF.
        /// </summary>
        static readonly string[] ifEnd = { "*EIF", "*GIF" };
        static readonly string[] forStart = { "*FOR" };
        /// <summary>
        /// Only Go To For Each closes a loop, so Continue and Stop lines are not counted by the
        /// block scans.
        /// </summary>
        static readonly string[] forEnd = { "*GFR" };

        /// <summary>
        /// Runs Lines (function ID and parameters of each line of the event, in order) for the
        /// running app that ExecuteInfo holds. A line that fails ends the run with a
        /// WorkflowException naming the function and line, unless the debug host gives the
        /// operation to go on with.
        /// </summary>
        public void Execute(WorkflowExecuteInfo ExecuteInfo, List<KeyValuePair<string, byte[]>> Lines)
        {
            // Current row of each loop, keyed by the index of its For Each line. The map is new
            // for each run, and an entry is removed when its loop ends or is stopped, so a later
            // pass starts again at row 1.
            Dictionary<int, int> forEachRows = new Dictionary<int, int>();
            if (debugHost != null)
                debugHost.WorkflowStarting(ExecuteInfo);
            try
            {
                int line = 0;
                // An index outside the lines ends the run normally, for example a jump to
                // Lines.Count after the last loop.
                while (line >= 0 && line < Lines.Count)
                {
                    ExecuteInfo.FunctionID = Lines[line].Key;
                    ExecuteInfo.Parameters = Lines[line].Value;
                    ExecuteInfo.LineNumber = line;
                    // An operation from the debug host takes the place of running the line and
                    // decides where to go next.
                    WorkflowOperation operation = debugHost == null ? null : debugHost.BeforeLineRun(ExecuteInfo);
                    if (operation == null)
                    {
                        try
                        {
                            operation = RunLine(ExecuteInfo, Lines, line, forEachRows);
                            if (debugHost != null)
                                debugHost.AfterLineRun(ExecuteInfo, null);
                        }
                        catch (Exception e)
                        {
                            if (debugHost != null)
                            {
                                debugHost.AfterLineRun(ExecuteInfo, e.Message);
                                operation = debugHost.WorkflowError(ExecuteInfo, e.Message);
                            }
                            // When the debug host gives no operation, the error ends the run,
                            // named by the function and its 1-based workflow line. Any exception
                            // that is not a WorkflowException counts as failing, and a
                            // WorkflowException keeps its own Fail flag.
                            if (operation == null)
                                throw new WorkflowException(GetDisplayName(Lines[line].Key) + " (workflow line " + (line + 1) + "): " + e.Message, !(e is WorkflowException) || ((WorkflowException)e).Fail);
                        }
                    }
                    if (operation == null || operation.NextOperationType == WorkflowOperationType.ProcessNext)
                        line++;
                    else if (operation.NextOperationType == WorkflowOperationType.StopProcessing)
                        break;
                    else if (operation.NextOperationType == WorkflowOperationType.GotoRelativeLine)
                        line += (int)operation.LineNumber;
                    else
                        line = (int)operation.LineNumber;
                }
            }
            finally
            {
                if (debugHost != null)
                    debugHost.WorkflowEnding(ExecuteInfo);
            }
        }

        WorkflowOperation RunLine(WorkflowExecuteInfo Info, List<KeyValuePair<string, byte[]>> Lines, int Line, Dictionary<int, int> ForEachRows)
        {
            switch (Lines[Line].Key)
            {
                case "*IF":
                    while (Lines[Line].Key != "*ELS" && !IsOneOf(Lines[Line].Key, ifEnd) && !IsTrue(Info, IfConfig.GetConfig(Lines[Line].Value)))
                        Line = FindBranch(Lines, Line);
                    return GoTo(Line + 1);
                case "*ELF":
                case "*ELS":
                    // The branch that ran ends here: the If's end is run next.
                    return GoTo(FindEnd(Lines, Line, ifStart, ifEnd));
                case "*EIF":
                    return null;
                case "*GIF":
                    // Go To If returns to its *IF, which tests every condition again, so the block
                    // repeats until none holds.
                    return GoTo(FindStart(Lines, Line, ifStart, ifEnd));
                case "*FOR":
                    string gridStep = Utility.ConvertStepName(ForEachConfig.GetConfig(Lines[Line].Value).GridStep);
                    ResultGrid grid = BuiltInFunctions.GetGrid(Info, gridStep);
                    // Row 1 on the first visit or after the entry was removed, otherwise the
                    // previous row plus 1.
                    int row = ForEachRows.ContainsKey(Line) ? ForEachRows[Line] + 1 : 1;
                    // Past the last row the loop ends and the run goes on after its Go To For
                    // Each. A grid with 0 rows gives 1 > 0, so the body never runs.
                    if (row > grid.Count)
                    {
                        ForEachRows.Remove(Line);
                        return GoTo(FindEnd(Lines, Line, forStart, forEnd) + 1);
                    }
                    ForEachRows[Line] = row;
                    // The loop body reads the grid at this row, counted from 1.
                    grid.CurrentRow = row;
                    return null;
                case "*GFR":
                case "*CFR":
                    return GoTo(FindStart(Lines, Line, forStart, forEnd));
                case ForEachBreakID:
                    // Stop finds the For Each that encloses it, forgets that loop's row and
                    // resumes after the loop's closing line.
                    int forEach = FindStart(Lines, Line, forStart, forEnd);
                    ForEachRows.Remove(forEach);
                    return GoTo(FindEnd(Lines, forEach, forStart, forEnd) + 1);
                case "*END":
                    return new WorkflowOperation(WorkflowOperationType.StopProcessing);
            }
            if (BuiltInFunctions.Has(Lines[Line].Key))
                return BuiltInFunctions.Execute(Info);
            // Built-ins are checked first, so they win over a host function with the same ID. An
            // ID that neither knows fails the run, and Execute adds the line to the message.
            if (host == null || !host.HasFunctionID(Lines[Line].Key))
                throw new WorkflowException("The function " + Lines[Line].Key + " is used on this app, but is not installed on this machine.", true);
            return host.Execute(Info);
        }

        static WorkflowOperation GoTo(int Line)
        {
            return new WorkflowOperation(WorkflowOperationType.GotoLine, Line);
        }

        static bool IsOneOf(string FunctionID, string[] IDs)
        {
            return Array.IndexOf(IDs, FunctionID) >= 0;
        }

        /// <summary>
        /// The Else If, Else or end of the If branch that starts at Line.
        /// </summary>
        static int FindBranch(List<KeyValuePair<string, byte[]>> Lines, int Line)
        {
            int depth = 0;
            for (int i = Line + 1; i < Lines.Count; i++)
            {
                string id = Lines[i].Key;
                if (id == "*IF")
                    depth++;
                else if (depth == 0 && (id == "*ELF" || id == "*ELS" || IsOneOf(id, ifEnd)))
                    return i;
                else if (IsOneOf(id, ifEnd))
                    depth--;
            }
            throw new WorkflowException("The If has no End If.", true);
        }

        /// <summary>
        /// The line that closes the block holding Line.
        /// </summary>
        static int FindEnd(List<KeyValuePair<string, byte[]>> Lines, int Line, string[] StartIDs, string[] EndIDs)
        {
            // depth-- == 0 tests before lowering, so an end at depth 0 is the match and a nested
            // end only unwinds one level. Example: *FOR(0) *FOR(1) *GFR(2) *GFR(3) scanned from 0
            // returns 3.
            int depth = 0;
            for (int i = Line + 1; i < Lines.Count; i++)
            {
                if (IsOneOf(Lines[i].Key, StartIDs))
                    depth++;
                else if (IsOneOf(Lines[i].Key, EndIDs) && depth-- == 0)
                    return i;
            }
            throw new WorkflowException("The block has no end (" + EndIDs[0] + ").", true);
        }

        /// <summary>
        /// The line that opens the block holding Line.
        /// </summary>
        static int FindStart(List<KeyValuePair<string, byte[]>> Lines, int Line, string[] StartIDs, string[] EndIDs)
        {
            // The same scan run backwards from the line before Line: ends raise the depth, so a
            // Continue or Stop inside an inner loop reaches the inner For Each.
            int depth = 0;
            for (int i = Line - 1; i >= 0; i--)
            {
                if (IsOneOf(Lines[i].Key, EndIDs))
                    depth++;
                else if (IsOneOf(Lines[i].Key, StartIDs) && depth-- == 0)
                    return i;
            }
            throw new WorkflowException("The line is outside the block it belongs to (" + StartIDs[0] + ").", true);
        }

        /// <summary>
        /// The If condition: its advanced expression, or its comparisons joined by AND or OR.
        /// </summary>
        static bool IsTrue(WorkflowExecuteInfo Info, IfConfig Config)
        {
            // An advanced expression takes precedence over the comparisons. Without cached tokens
            // its text is parsed on every test, and a result that is not true or false throws.
            if (!string.IsNullOrEmpty(Config.Advanced))
            {
                string tokens = Config.AdvancedTokens;
                if (string.IsNullOrEmpty(tokens))
                    tokens = new RPNParser.RPNParser().GetTokens(Config.Advanced, true);
                return ToBoolean(Evaluate(Info, tokens));
            }
            bool result = false;
            // Operand2 and Operator are read at the index of Operand1, so the three lists must
            // have the same length. With no comparisons the result is false.
            for (int i = 0; i < Config.Operand1.Count; i++)
            {
                bool compared = Compare(BuiltInFunctions.GetValue(Info, Config.Operand1[i]), BuiltInFunctions.GetValue(Info, Config.Operand2[i]), Config.Operator[i]);
                // The first Aggregate entry alone decides, ignoring case: OR for every join, AND
                // otherwise. Every comparison is evaluated either way. Example: true, false, true
                // gives true with OR and false with AND.
                if (i == 0)
                    result = compared;
                else if (Config.Aggregate.Count > 0 && string.Equals(Config.Aggregate[0], "OR", StringComparison.OrdinalIgnoreCase))
                    result = result || compared;
                else
                    result = result && compared;
            }
            return result;
        }

        /// <summary>
        /// Evaluates parser tokens (RPNParser.GetTokens, one a line): step references give the
        /// step's value, "+" joins text and adds numbers.
        /// </summary>
        internal static object Evaluate(WorkflowExecuteInfo Info, string Tokens)
        {
            // Tokens are postfix: operands are pushed, and each operator pops its right operand
            // first, then its left. Example: 7, 2, - pushes 7 and 2 and then leaves 7 - 2 = 5.
            Stack<object> stack = new Stack<object>();
            foreach (string token in Tokens.Split('\n'))
            {
                object b;
                switch (token)
                {
                    case "NEG":
                        stack.Push(-ToDouble(Pop(stack)));
                        break;
                    case "!":
                        stack.Push(!ToBoolean(Pop(stack)));
                        break;
                    case "&&":
                        b = Pop(stack);
                        // Both operands are already on the stack, so & and | are used and nothing
                        // is left to short-circuit.
                        stack.Push(ToBoolean(Pop(stack)) & ToBoolean(b));
                        break;
                    case "||":
                        b = Pop(stack);
                        stack.Push(ToBoolean(Pop(stack)) | ToBoolean(b));
                        break;
                    case "==":
                    case "!=":
                    case "<":
                    case ">":
                    case "<=":
                    case ">=":
                    case "CONTAINS":
                    case "BEGINSWITH":
                    case "ENDSWITH":
                        b = Pop(stack);
                        stack.Push(Compare(Pop(stack), b, token));
                        break;
                    case "+":
                        b = Pop(stack);
                        object a = Pop(stack);
                        // Numeric text counts as a number, so "1" + "2" gives 3, not "12".
                        // Otherwise both sides are joined as invariant text, so "A" + 1 gives
                        // "A1".
                        if (IsNumber(a) && IsNumber(b))
                            stack.Push(ToDouble(a) + ToDouble(b));
                        else
                            stack.Push(Convert.ToString(a, CultureInfo.InvariantCulture) + Convert.ToString(b, CultureInfo.InvariantCulture));
                        break;
                    case "-":
                        b = Pop(stack);
                        stack.Push(ToDouble(Pop(stack)) - ToDouble(b));
                        break;
                    case "*":
                        b = Pop(stack);
                        stack.Push(ToDouble(Pop(stack)) * ToDouble(b));
                        break;
                    case "/":
                        b = Pop(stack);
                        stack.Push(ToDouble(Pop(stack)) / ToDouble(b));
                        break;
                    case "%":
                        b = Pop(stack);
                        stack.Push(ToDouble(Pop(stack)) % ToDouble(b));
                        break;
                    case "TRUE":
                    case "FALSE":
                        stack.Push(token == "TRUE");
                        break;
                    default:
                        if (token.StartsWith("\""))
                            stack.Push(token.Substring(1, token.Length - 2));
                        else if (Utility.IsStep(token))
                            stack.Push(BuiltInFunctions.GetValue(Info, token));
                        else
                            stack.Push(ToDouble(token));
                        break;
                }
            }
            // Exactly one value must remain; values left over mean the tokens did not form one
            // expression.
            if (stack.Count != 1)
                throw new WorkflowException("The expression is malformed.", true);
            return stack.Pop();
        }

        static object Pop(Stack<object> Stack)
        {
            if (Stack.Count == 0)
                throw new WorkflowException("The expression is malformed.", true);
            return Stack.Pop();
        }

        static bool IsNumber(object Value)
        {
            double number;
            // Text counts only when it parses in the invariant culture, so "1.5" and "2e3" are
            // numbers but "1,5" is not.
            return Value is double || Value is long || Value is int
                || Value is string && double.TryParse((string)Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }

        /// <summary>
        /// A number of a value; a blank value is 0.
        /// </summary>
        internal static double ToDouble(object Value)
        {
            // Null and whitespace-only text give 0 before the number check, so a blank step value
            // counts as 0 in arithmetic.
            if (Value == null || Value is string && ((string)Value).Trim().Length == 0)
                return 0;
            if (!IsNumber(Value))
                throw new WorkflowException("\"" + Value + "\" is not a number.", true);
            return Convert.ToDouble(Value, CultureInfo.InvariantCulture);
        }

        static bool ToBoolean(object Value)
        {
            if (!(Value is bool))
                throw new WorkflowException("\"" + Value + "\" is not true or false.", true);
            return (bool)Value;
        }

        /// <summary>
        /// Compares as numbers when both are numbers, as dates when either is a date, as true/false
        /// when both are such, else as text.
        /// </summary>
        static bool Compare(object Value1, object Value2, string Operator)
        {
            // The order of checks matters: numeric text against a number compares as numbers, a
            // DateTime on either side compares as dates, two bools compare as booleans, and
            // anything else compares as text.
            ColumnDataType type = ColumnDataType.MF_String;
            if (IsNumber(Value1) && IsNumber(Value2))
                type = ColumnDataType.MF_Double;
            else if (Value1 is DateTime || Value2 is DateTime)
                type = ColumnDataType.MF_DateTime;
            else if (Value1 is bool && Value2 is bool)
                type = ColumnDataType.MF_Boolean;
            return MFOperandCompare.Compare(Value1, Value2, Operator, type);
        }
    }
}
