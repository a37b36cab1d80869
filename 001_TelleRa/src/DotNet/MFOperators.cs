using System.Collections.Generic;
using mff = TelleRa.MFFunctions;

namespace TelleRa.DotNet
{
    /// <summary>
    /// The comparison operators that conditions, filters and criteria store, with their display
    /// names. Holds no state.
    /// </summary>
    public class MFOperators
    {
        static readonly string[] operators = { "==", "!=", ">", ">=", "<", "<=", "CONTAINS", "BEGINSWITH", "ENDSWITH" };
        static readonly string[] displayNames = { "=", "<>", ">", ">=", "<", "<=", "contains", "begins with", "ends with" };

        public MFOperators()
        {
        }

        public static List<string> GetOperators()
        {
            return new List<string>(operators);
        }

        /// <summary>
        /// An unknown operator is shown as it is stored.
        /// </summary>
        public static string GetDisplayName(string Operator)
        {
            int index = System.Array.IndexOf(operators, Operator);
            return index < 0 ? Operator : displayNames[index];
        }

        public static bool IsOperatorValid(string Operator)
        {
            return System.Array.IndexOf(operators, Operator) >= 0;
        }
    }
}
