using System;

namespace Planbilanz.Presentation {
    /// <summary>
    /// The window class that shows an instance of the attributed class as its data context.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class WindowAttribute : Attribute {
        /// <summary>
        /// Applies to classes only, at most once each, since AllowMultiple defaults to false.
        /// </summary>
        public WindowAttribute(Type windowType) {
            WindowType = windowType;
        }

        public Type WindowType { get; }
    }
}
