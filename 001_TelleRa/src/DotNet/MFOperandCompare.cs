/*
 * Compares two column values under an operator string. Compare first turns both values into text,
 * with null and DBNull becoming "". It answers the text operators directly and otherwise builds a
 * sign from a comparison chosen by the column's data type. That sign is then mapped through the
 * relational operator. TextForm renders one stored comparison as a readable condition. A native
 * pointer, if held, is released once by Dispose or the finalizer.
 */
using System;
using System.Globalization;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet
{
     public class MFOperandCompare : IDisposable
     {
          /// <summary>
          /// Native comparer released in DisposeMFNativeObjects.
          /// </summary>
          unsafe TelleRa.MFOperandCompare* opCompare;
          string operand1;
          string operand2;
          string compareOperator;

          public MFOperandCompare(string Operand1, string Operand2, string Operator)
          {
               operand1 = Operand1;
               operand2 = Operand2;
               compareOperator = Operator;
          }

          /// <summary>
          /// The comparison as a condition, e.g. "If {S:Qty} &gt;= 5".
          /// </summary>
          public string TextForm
          {
               get
               {
                    // The operator is shown through MFOperators.GetDisplayName rather than as
                    // stored.
                    return "If " + operand1 + " " + MFOperators.GetDisplayName(compareOperator) + " " + operand2;
               }
          }

          /// <summary>
          /// Compares two values of a column by its data type: numbers and dates by value, Yes/No as
          /// booleans, everything else as text without regard to case. The text operators CONTAINS,
          /// BEGINSWITH and ENDSWITH always compare text.
          /// </summary>
          public static bool Compare(object Value1, object Value2, string Operator, ColumnDataType DataType)
          {
               // Null and DBNull both become "", so the later checks treat them the same as an
               // empty string.
               string text1 = (Value1 == null || Value1 is DBNull) ? "" : Convert.ToString(Value1, CultureInfo.InvariantCulture);
               string text2 = (Value2 == null || Value2 is DBNull) ? "" : Convert.ToString(Value2, CultureInfo.InvariantCulture);
               // Operator names must match exactly, case included; "contains" falls through to the
               // final exception.
               switch (Operator)
               {
                    case "CONTAINS":
                         // An empty Value2 always matches, since every string contains "".
                         return text1.IndexOf(text2, StringComparison.OrdinalIgnoreCase) >= 0;
                    case "BEGINSWITH":
                         return text1.StartsWith(text2, StringComparison.OrdinalIgnoreCase);
                    case "ENDSWITH":
                         return text1.EndsWith(text2, StringComparison.OrdinalIgnoreCase);
               }

               // Holds only the sign of the comparison; negative, zero or positive.
               int result;
               // Empty sorts before anything else and two empties are equal, with no type
               // conversion. Otherwise numeric types compare as doubles, so "10" > "9", although
               // as text "10" < "9". Booleans treat "1" or "true" in any case as true and sort
               // false before true. Conversion failures, such as a non-numeric string in an
               // integer column, throw from Convert.
               if (text1.Length == 0 || text2.Length == 0)
                    result = text1.Length.CompareTo(text2.Length);
               else if (DataType == ColumnDataType.MF_Integer || DataType == ColumnDataType.MF_SmallInteger || DataType == ColumnDataType.MF_Double || DataType == ColumnDataType.MF_Currency)
                    result = Convert.ToDouble(Value1, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(Value2, CultureInfo.InvariantCulture));
               else if (DataType == ColumnDataType.MF_DateTime)
                    result = Convert.ToDateTime(Value1, CultureInfo.InvariantCulture).CompareTo(Convert.ToDateTime(Value2, CultureInfo.InvariantCulture));
               else if (DataType == ColumnDataType.MF_Boolean)
                    result = (text1 == "1" || text1.Equals("True", StringComparison.OrdinalIgnoreCase)).CompareTo(text2 == "1" || text2.Equals("True", StringComparison.OrdinalIgnoreCase));
               else
                    result = string.Compare(text1, text2, StringComparison.OrdinalIgnoreCase);

               // Maps the sign onto the relational operators; for example, a result of -1 with
               // "<=" gives true.
               switch (Operator)
               {
                    case "==":
                         return result == 0;
                    case "!=":
                         return result != 0;
                    case ">":
                         return result > 0;
                    case ">=":
                         return result >= 0;
                    case "<":
                         return result < 0;
                    case "<=":
                         return result <= 0;
               }
               // Any other operator, including unknown ones or ones spelled with a different case,
               // ends here.
               throw new Exception("The operator \"" + Operator + "\" isn't valid.");
          }

          ~MFOperandCompare()
          {
               Dispose(false);
          }

          unsafe void DisposeMFNativeObjects()
          {
               if (opCompare != null)
               {
                    NativeHelper.Destroy_MFOperandCompare(opCompare);
                    NativeHelper.MF_OperandCompare_Delete(opCompare);
                    opCompare = null;
               }
          }

          #region IDisposable Members

          /// <summary>
          /// Clears the memory associated with this object
          /// </summary>
          [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
          protected virtual void Dispose(bool disposing)
          {
               DisposeMFNativeObjects();
          }
          public void Dispose()
          {
               Dispose(true);
               GC.SuppressFinalize(this);
          }
          #endregion
     }
}
