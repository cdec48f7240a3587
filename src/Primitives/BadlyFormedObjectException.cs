using System;

namespace BraleLor.Primitives
{
    /// <summary>
    /// Thrown by a shape's DoPreRenderCalculations when the shape cannot be rendered as set up.
    /// </summary>
    public class BadlyFormedObjectException : Exception
    {
        /// <summary>
        /// Constructs the exception for the named shape
        /// </summary>
        /// <param name="Name">name of the shape</param>
        /// <param name="Message">what is wrong with it</param>
        public BadlyFormedObjectException(string Name, string Message)
            : base(string.Format("Shape '{0}': {1}", Name, Message))
        {
        }
    }
}
