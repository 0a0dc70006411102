// Stand-in for the Telerik.Reporting package: the expressions of item values and bindings.
namespace Telerik.Reporting.Processing
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Text;

    /// <summary>
    /// Evaluates "= term + term ...", a term being Fields.Name[.Name...],
    /// ReportItem.DataObject[.Name...], Parameters.Name.Value, PageNumber, PageCount, True,
    /// False, a number or a 'text' / "text" literal. Terms joined by "+" are added when all are
    /// numbers, else joined as text. A value not starting with "=" is returned as it is.
    /// </summary>
    internal static class Expressions
    {
        public static bool IsExpression(string text) => text != null && text.TrimStart().StartsWith("=", StringComparison.Ordinal);

        /// <exception cref="FormatException">The expression is not supported or names what the scope lacks.</exception>
        public static object Evaluate(object value, PdfReportRenderer.Scope scope)
        {
            if (!(value is string text) || !IsExpression(text))
                return value;
            var terms = Tokenize(text.TrimStart().Substring(1)).Select(t => Term(t, text, scope)).ToList();
            if (terms.Count == 1)
                return terms[0];
            if (terms.All(t => t is IConvertible && !(t is string) && !(t is bool) && !(t is char) && !(t is DateTime)))
                return terms.Sum(t => Convert.ToDouble(t, CultureInfo.InvariantCulture));
            return string.Concat(terms.Select(t => Convert.ToString(t, CultureInfo.CurrentCulture)));
        }

        /// <summary>
        /// The terms between the "+" signs: a literal string (kept with its quote), a number or a name.
        /// </summary>
        private static IEnumerable<string> Tokenize(string expression)
        {
            int i = 0;
            bool expectTerm = true;
            while (i < expression.Length)
            {
                char c = expression[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '+' && !expectTerm)
                {
                    expectTerm = true;
                    i++;
                }
                else if (expectTerm && (c == '\'' || c == '"'))
                {
                    var literal = new StringBuilder().Append(c);
                    i++;
                    while (true)
                    {
                        if (i >= expression.Length)
                            throw new FormatException("Unterminated text in expression '" + expression + "'.");
                        if (expression[i] == c && (i + 1 >= expression.Length || expression[i + 1] != c))
                            break;
                        if (expression[i] == c)
                            i++;
                        literal.Append(expression[i++]);
                    }
                    i++;
                    expectTerm = false;
                    yield return literal.ToString();
                }
                else if (expectTerm && (char.IsLetterOrDigit(c) || c == '_'))
                {
                    int start = i;
                    while (i < expression.Length && (char.IsLetterOrDigit(expression[i]) || expression[i] == '_' || expression[i] == '.'))
                        i++;
                    expectTerm = false;
                    yield return expression.Substring(start, i - start);
                }
                else
                {
                    // Any character that is not whitespace, a joining "+", a quote or the start of
                    // a name or number ends here, so "-", "*", "/", comparisons and calls such as
                    // IIf(...) or Sum(...) throw FormatException in this stub, while Telerik
                    // Reporting's expression engine evaluates those operators and functions.
                    throw new FormatException("Unsupported expression '" + expression + "'.");
                }
            }
            if (expectTerm)
                throw new FormatException("Incomplete expression '" + expression + "'.");
        }

        private static object Term(string token, string expression, PdfReportRenderer.Scope scope)
        {
            if (token[0] == '\'' || token[0] == '"')
                return token.Substring(1);
            if (char.IsDigit(token[0]))
                return double.Parse(token, CultureInfo.InvariantCulture);
            var parts = token.Split('.');
            switch (parts[0])
            {
                case "Fields":
                    return Member(scope.DataObject, parts.Skip(1));
                case "ReportItem" when parts.Length > 1 && parts[1] == "DataObject":
                    return Member(scope.DataObject, parts.Skip(2));
                case "Parameters" when parts.Length == 3 && parts[2] == "Value":
                    return scope.Report.ReportParameters[parts[1]].Value;
                case "PageNumber" when parts.Length == 1:
                    return scope.PageNumber;
                case "PageCount" when parts.Length == 1:
                    return scope.PageCount;
                case "True" when parts.Length == 1:
                    return true;
                case "False" when parts.Length == 1:
                    return false;
            }
            throw new FormatException("The expression '" + expression + "' names '" + token + "', which is not supported.");
        }

        /// <summary>
        /// Follows the names through properties, fields or dictionary keys of the data object.
        /// </summary>
        private static object Member(object dataObject, IEnumerable<string> names)
        {
            var value = dataObject;
            foreach (var name in names)
            {
                if (value == null)
                    return null;
                if (value is IDictionary dictionary)
                {
                    value = dictionary.Contains(name) ? dictionary[name] : null;
                    continue;
                }
                // The exact name first, then the most derived declaration (hidden members).
                var type = value.GetType();
                var property = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.GetIndexParameters().Length == 0 && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(p => p.Name == name ? 0 : 1).ThenBy(p => p.DeclaringType == type ? 0 : 1)
                    .FirstOrDefault();
                if (property != null)
                {
                    value = property.GetValue(value);
                    continue;
                }
                var field = type.GetField(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                    ?? throw new FormatException("The data object " + type.Name + " has no field '" + name + "'.");
                value = field.GetValue(value);
            }
            return value;
        }
    }
}
