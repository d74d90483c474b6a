/*
 * Declares a four-state status enum and two interfaces that receive dialog-closing and
 * dialog-showing delegates.
 */
using System;

namespace Planbilanz {
    enum Status {
        NotStarted,
        Running,
        OK,
        Error
    }
}
namespace Planbilanz.Presentation {
    interface ICloseDialog {
        /// <summary>
        /// Set-only, so an implementer can call the supplied delegate but callers cannot read it
        /// back.
        /// </summary>
        Action<bool?> CloseDialog { set; }
    }

    interface IShowWindowDataContext {
        Func<object, bool?> ShowDialog { set; }
    }
}
