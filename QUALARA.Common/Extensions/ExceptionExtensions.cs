/*
 * Joins an exception's message with those of its nested inner exceptions, recursively, putting a
 * blank line between each level.
 */
using System;

namespace QUALARA.Common.Extensions
{
    public static class ExceptionExtensions
    {
        public static string ToErrorMessage(this Exception e)
        {
            var errorString = e.Message ?? string.Empty;
            if (e.InnerException != null)
            {
                errorString += Environment.NewLine + Environment.NewLine + e.InnerException.ToErrorMessage();
            }
            return errorString;
        }
    }
}
