/*
 * Base for the text parsers: each subclass implements InternalParse once. Parse calls it in
 * throwing mode. TryParse calls it in quiet mode and also catches any exception, so both a null
 * result and a throw become false with a null output.
 */
using System;

namespace IxvoNix.Logic.Instructions.Parsers
{
    public abstract class Parser<T> where T : class
    {
        public T Parse(string text)
        {
            return InternalParse(text, throwException: true);
        }

        public bool TryParse(string text, out T output)
        {
            try
            {
                output = InternalParse(text, throwException: false);
                return !(output is null);
            }
            catch (Exception)
            {
                output = null;
                return false;
            }
        }

        protected abstract T InternalParse(string text, bool throwException);
    }
}
