/*
 * Tokenize splits the text into tokens, then a recursive parser with precedence climbing walks
 * them and appends each operand before its operator, so the output comes out in reverse polish
 * order. While parsing, it also tracks whether each part gives true or false; that drives the
 * checks around AND, OR and NOT and the Logical option. Parse resets the shared tokens, output and
 * position fields on each call, so an instance handles one expression at a time. Every problem is
 * thrown as an exception whose message names it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace TelleRa.DotNet.RPNParser
{
     /// <summary>
     /// Turns an infix expression of step references ({S:Name}), quoted strings, numbers and
     /// operators into its reverse polish token list, one token a line.
     /// </summary>
     public partial class RPNParser
     {
          /// <summary>
          /// Array.Find takes the first entry that matches, so each two-character symbol is listed
          /// before the one-character symbol it starts with; otherwise "&lt;=" would be read as
          /// "&lt;" followed by "=".
          /// </summary>
          static readonly string[] symbols = { "==", "!=", "<>", "<=", ">=", "&&", "||", "=", "<", ">", "+", "-", "*", "/", "%", "!", "(", ")" };
          /// <summary>
          /// A higher number binds tighter. Levels 1 and 2 need true-or-false operands on both
          /// sides, levels up to 3 give a true-or-false result, and levels 4 and 5 are arithmetic.
          /// The word operators match here because Tokenize upper-cases every word.
          /// </summary>
          static readonly Dictionary<string, int> binaryPrecedence = new Dictionary<string, int>
          {
               { "||", 1 }, { "&&", 2 },
               { "==", 3 }, { "!=", 3 }, { "<", 3 }, { ">", 3 }, { "<=", 3 }, { ">=", 3 }, { "CONTAINS", 3 }, { "BEGINSWITH", 3 }, { "ENDSWITH", 3 },
               { "+", 4 }, { "-", 4 }, { "*", 5 }, { "/", 5 }, { "%", 5 }
          };

          /// <summary>
          /// Tokens, output and position are the state of one parse and are set anew by Parse;
          /// position is the index of the next token not yet consumed.
          /// </summary>
          List<string> output;
          List<string> tokens;
          int position;

          public RPNParser()
          {
          }

          /// <summary>
          /// Returns the expression in reverse polish order, one token a line. Logical asks for an
          /// expression that gives true or false. A malformed expression throws.
          /// </summary>
          public string GetTokens(string Expression, bool Logical)
          {
               // For "1 + 2 * 3" the output lines are 1, 2, 3, *, +.
               Parse(Expression, Logical);
               return string.Join("\n", output.ToArray());
          }

          /// <summary>
          /// Throws with the reason when the expression cannot be parsed.
          /// </summary>
          public void TestExpression(string Expression, bool Logical)
          {
               Parse(Expression, Logical);
          }

          void Parse(string Expression, bool Logical)
          {
               tokens = Tokenize(Expression ?? "");
               if (tokens.Count == 0)
                    throw new Exception("The expression is empty.");
               output = new List<string>();
               position = 0;
               bool isLogical = ParseBinary(1);
               // The parse stops early at a stray ")" or at a second value, as in "1 2", and
               // leaves tokens unread; those are reported here instead of being ignored.
               if (position < tokens.Count)
                    throw new Exception("Unexpected \"" + tokens[position] + "\" after the end of the expression.");
               if (Logical && !isLogical)
                    throw new Exception("The expression does not give a true or false result.");
          }

          /// <summary>
          /// Precedence climbing; returns true when the parsed part gives true or false.
          /// </summary>
          bool ParseBinary(int MinPrecedence)
          {
               bool isLogical = ParseUnary();
               // The loop takes operators at MinPrecedence or above; a lower one ends this call
               // and is left for the caller at its own level.
               while (position < tokens.Count && binaryPrecedence.ContainsKey(tokens[position]) && binaryPrecedence[tokens[position]] >= MinPrecedence)
               {
                    string op = tokens[position++];
                    int precedence = binaryPrecedence[op];
                    // Parsing the right side one level higher makes operators of equal level group
                    // to the left: "8 - 3 - 2" gives 8, 3, -, 2, -.
                    bool rightLogical = ParseBinary(precedence + 1);
                    if (precedence <= 2 && !(isLogical && rightLogical))
                         throw new Exception("Both sides of \"" + op + "\" must give true or false.");
                    output.Add(op);
                    // Comparisons and logical operators give true or false; after an arithmetic
                    // operator the result is a value, so the flag is cleared.
                    isLogical = precedence <= 3;
               }
               return isLogical;
          }

          bool ParseUnary()
          {
               if (position >= tokens.Count)
                    throw new Exception("The expression ends where a value is expected.");
               string token = tokens[position];
               // A sign applies to the next unary value only. Unary minus adds NEG after its
               // operand and unary plus adds nothing; either result counts as not true-or-false.
               if (token == "-" || token == "+")
               {
                    position++;
                    ParseUnary();
                    if (token == "-")
                         output.Add("NEG");
                    return false;
               }
               // NOT also binds only the next unary value, so a comparison after NOT needs
               // parentheses: "NOT (A = B)" parses, while "NOT {S:A} = 1" throws because the step
               // reference alone is not true or false.
               if (token == "!")
               {
                    position++;
                    if (!ParseUnary())
                         throw new Exception("\"NOT\" must be followed by a true or false value.");
                    output.Add("!");
                    return true;
               }
               // Parentheses add nothing to the output; they restart the climb at level 1 and pass
               // on whether the inner part gives true or false.
               if (token == "(")
               {
                    position++;
                    bool isLogical = ParseBinary(1);
                    if (position >= tokens.Count || tokens[position] != ")")
                         throw new Exception("A closing parenthesis is missing.");
                    position++;
                    return isLogical;
               }
               if (token == "TRUE" || token == "FALSE")
               {
                    position++;
                    output.Add(token);
                    return true;
               }
               double number;
               // Quoted strings and step references pass through with their quotes and braces. A
               // number must parse in invariant culture, so "1.2.3", which Tokenize keeps as one
               // token, reaches the exception below.
               if (token.StartsWith("\"") || token.StartsWith("{") || double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
               {
                    position++;
                    output.Add(token);
                    return false;
               }
               throw new Exception("Unexpected \"" + token + "\" where a value is expected.");
          }

          /// <summary>
          /// Splits the text into tokens; words are upper-cased and "=", "&lt;&gt;", "AND", "OR", "NOT"
          /// become "==", "!=", "&amp;&amp;", "||", "!".
          /// </summary>
          static List<string> Tokenize(string Expression)
          {
               List<string> result = new List<string>();
               int i = 0;
               while (i < Expression.Length)
               {
                    char c = Expression[i];
                    if (char.IsWhiteSpace(c))
                    {
                         i++;
                         continue;
                    }
                    // No escape is recognised: the first matching brace or quote ends the token.
                    if (c == '{' || c == '"')
                    {
                         int end = Expression.IndexOf(c == '{' ? '}' : '"', i + 1);
                         if (end < 0)
                              throw new Exception(c == '{' ? "A step reference is not closed with \"}\"." : "A string is not closed with a quote.");
                         result.Add(Expression.Substring(i, end - i + 1));
                         i = end + 1;
                         continue;
                    }
                    // Digits and dots are taken together, so ".5" is a number, and a sign before a
                    // number stays a separate token for ParseUnary.
                    if (char.IsDigit(c) || c == '.')
                    {
                         int start = i;
                         while (i < Expression.Length && (char.IsDigit(Expression[i]) || Expression[i] == '.'))
                              i++;
                         result.Add(Expression.Substring(start, i - start));
                         continue;
                    }
                    if (char.IsLetter(c) || c == '_')
                    {
                         int start = i;
                         while (i < Expression.Length && (char.IsLetterOrDigit(Expression[i]) || Expression[i] == '_'))
                              i++;
                         // Upper-casing makes keywords case-insensitive: "and" and "contains"
                         // become "&&" and "CONTAINS".
                         string word = Expression.Substring(start, i - start).ToUpper();
                         result.Add(word == "AND" ? "&&" : word == "OR" ? "||" : word == "NOT" ? "!" : word);
                         continue;
                    }
                    string symbol = Array.Find(symbols, s => string.CompareOrdinal(Expression, i, s, 0, s.Length) == 0);
                    if (symbol == null)
                         throw new Exception("Unexpected character '" + c + "' at position " + (i + 1) + ".");
                    // "=" and "<>" are mapped to "==" and "!=" so the precedence table and the
                    // output each know only one form.
                    result.Add(symbol == "=" ? "==" : symbol == "<>" ? "!=" : symbol);
                    i += symbol.Length;
               }
               return result;
          }

          unsafe void DestroyNativeObjects()
          {
               if (Parser != null)
               {
                    NativeHeap.Delete(Parser);
                    Parser = null;
               }
          }
     }
}
