/*
 * Evaluates an arithmetic expression string by recursive descent. Sum combines Products with + and
 * -, Product combines Unary terms with * and /, and Unary handles signs, bracketed sub-sums and
 * unsigned decimal numbers. All of these methods share one cursor, pos, which Take and SkipSpaces
 * move past whitespace and matched characters, so each level consumes only what it recognises.
 * BuildFromString runs Sum once and then requires the cursor to have reached the end.
 */
using System;
using System.Globalization;

namespace NMUtils
{
    /// <summary>
    /// Evaluates the damage and defence formulas once their names are replaced by numbers:
    /// numbers, + - * /, unary signs and parentheses, with the usual precedence.
    /// </summary>
    public class NMFormula
    {
        readonly string text;
        int pos;

        NMFormula(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// The formula's value; a FormatException names the first place it can't be read.
        /// </summary>
        public static double BuildFromString(string formula)
        {
            if (formula == null)
                throw new ArgumentNullException("formula");
            NMFormula parser = new NMFormula(formula);
            double value = parser.Sum();
            parser.SkipSpaces();
            // Leftover text that no level accepted ends here as an error, such as the ")" in "2)":
            // Sum returns 2 with pos at 1, and the formula is 2 long.
            if (parser.pos < formula.Length)
                throw parser.Error();
            return value;
        }

        double Sum()
        {
            double value = Product();
            while (true)
            {
                // Looping instead of recursing keeps + and - left-associative, so "8-3-2" gives
                // (8-3)-2 = 3, not 8-(3-2) = 7.
                if (Take('+')) value += Product();
                else if (Take('-')) value -= Product();
                else return value;
            }
        }

        double Product()
        {
            double value = Unary();
            while (true)
            {
                if (Take('*')) value *= Unary();
                else if (Take('/')) value /= Unary();
                else return value;
            }
        }

        double Unary()
        {
            // Signs recurse, so "--2" gives 2, and in "-2*3" the sign binds to 2 before the
            // multiplication: -2 * 3 = -6.
            if (Take('-')) return -Unary();
            if (Take('+')) return Unary();
            if (Take('('))
            {
                double value = Sum();
                if (!Take(')'))
                    throw Error();
                return value;
            }
            SkipSpaces();
            int start = pos;
            // Only digits and dots are taken, so exponents are not read, and "1.2.3" is taken
            // whole and then fails to parse. An empty run, as at the end of "2+", fails too.
            while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
                pos++;
            double number;
            if (!double.TryParse(text.Substring(start, pos - start), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
            {
                // Resetting pos makes the error report where the bad number starts, not where
                // scanning stopped.
                pos = start;
                throw Error();
            }
            return number;
        }

        bool Take(char c)
        {
            SkipSpaces();
            if (pos < text.Length && text[pos] == c)
            {
                pos++;
                return true;
            }
            return false;
        }

        void SkipSpaces()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                pos++;
        }

        FormatException Error()
        {
            // pos is a zero-based character index into the whole formula.
            return new FormatException(string.Format("invalid formula at {0}: {1}", pos, text));
        }
    }
}
