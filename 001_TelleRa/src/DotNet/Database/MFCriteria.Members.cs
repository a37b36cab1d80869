/*
 * Holds one selection rule for a named object: either conditions kept as three parallel lists of
 * column, operator and value, or a custom SQL text, with the choice fixed at construction.
 * Conditions are only appended, through the second constructor or AddCondition, and are read back
 * by index up to Count. Serialize and the serializer constructor handle the same fields in the
 * same order after a version byte, so the two must change together. Step references of the form
 * {S:name} in the condition values and the custom SQL can be listed or renamed in place.
 */
using System;
using System.Collections.Generic;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Database
{
     /// <summary>
     /// Selects items of one object: by conditions (column, operator, value; values may be step
     /// references), or by a custom SQL query.
     /// </summary>
     public partial class MFCriteria
     {
          private string objectName = "";
          private bool isCustom;
          private string customSQL = "";
          /// <summary>
          /// Index i of columns, operators and values together forms one condition, and every add
          /// appends to all three, so Count, which reads only columns, matches the other two.
          /// </summary>
          private List<string> columns = new List<string>();
          private List<string> operators = new List<string>();
          private List<string> values = new List<string>();

          public MFCriteria(DBConnection Connection, string ObjectName, bool IsCustom)
          {
               objectName = ObjectName;
               isCustom = IsCustom;
          }

          public MFCriteria(DBConnection Connection, string ObjectName, string ColumnName, string Operator, string Value)
               : this(Connection, ObjectName, false)
          {
               columns.Add(ColumnName);
               operators.Add(Operator);
               values.Add(Value);
          }

          public MFCriteria(MFSerializer Serializer)
          {
               // The version byte is read and fields follow in exactly the order Serialize pushes
               // them; reordering either side breaks round-tripping.
               byte version = Serializer.GetByte();
               objectName = Serializer.GetString();
               isCustom = Serializer.GetBoolean();
               customSQL = Serializer.GetString();
               columns = Serializer.GetListSequentially<string>();
               operators = Serializer.GetListSequentially<string>();
               values = Serializer.GetListSequentially<string>();
          }

          public void Serialize(MFSerializer Serializer)
          {
               Serializer.PushByte(1);       // version
               Serializer.PushString(objectName);
               Serializer.PushBoolean(isCustom);
               Serializer.PushString(customSQL);
               Serializer.PushListSequentially<string>(columns);
               Serializer.PushListSequentially<string>(operators);
               Serializer.PushListSequentially<string>(values);
          }

          public string ObjectName
          {
               get { return objectName; }
          }

          public bool IsCustom
          {
               get { return isCustom; }
          }

          public string CustomSQL
          {
               get { return customSQL; }
               // Null is stored as "", which keeps the Trim in IsEmpty and the Replace in
               // UpdateStepReferences from failing on a null text.
               set { customSQL = value ?? ""; }
          }

          /// <summary>
          /// The number of conditions.
          /// </summary>
          public uint Count
          {
               get { return (uint)columns.Count; }
          }

          public string GetColumnName(uint Index)
          {
               // An index at or past Count throws from the list indexer; a uint above int.MaxValue
               // casts to a negative int and throws too.
               return columns[(int)Index];
          }

          public string GetOperator(uint Index)
          {
               return operators[(int)Index];
          }

          public string GetValue(uint Index)
          {
               return values[(int)Index];
          }

          public void AddCondition(string ColumnName, string Operator, string Value)
          {
               columns.Add(ColumnName);
               operators.Add(Operator);
               values.Add(Value);
          }

          /// <summary>
          /// True when nothing narrows the selection: no condition and no custom query.
          /// </summary>
          public bool IsEmpty
          {
               // A custom criteria counts only its SQL, so "   " is empty even with conditions
               // present; a non-custom one counts only conditions and ignores customSQL.
               get { return isCustom ? customSQL.Trim().Length == 0 : columns.Count == 0; }
          }

          public void UpdateStepReferences(string OldStepName, string NewStepName)
          {
               // For OldStepName "Load" the searched text is "{S:Load}"; string.Replace is ordinal
               // and case-sensitive and swaps every occurrence, and null values are skipped.
               string oldReference = "{S:" + OldStepName + "}";
               string newReference = "{S:" + NewStepName + "}";
               for (int i = 0; i < values.Count; i++)
                    if (values[i] != null)
                         values[i] = values[i].Replace(oldReference, newReference);
               customSQL = customSQL.Replace(oldReference, newReference);
          }

          /// <summary>
          /// The step references ("{S:Step Name}") in the condition values and the custom query.
          /// </summary>
          public List<string> GetStepReferences()
          {
               List<string> steps = new List<string>();
               // A copy of values, so adding customSQL for the scan does not add a condition.
               List<string> texts = new List<string>(values);
               texts.Add(customSQL);
               // Steps keep first-seen order, values before the custom SQL, and a step named twice
               // is listed once.
               foreach (string text in texts)
                    foreach (string step in Utility.GetStepReferences(text))
                         if (!steps.Contains(step))
                              steps.Add(step);
               return steps;
          }
     }
}
