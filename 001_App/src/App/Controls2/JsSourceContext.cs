/*
 * Wraps a pointer-sized source cookie that scripts are run and parsed with; it compares by value
 * and supports pointer arithmetic, so callers can step cookies up or down. Named methods mirror
 * each operator for languages without operator overloading.
 */
using System;

namespace App.Controls2
{
    public struct JsSourceContext : IEquatable<JsSourceContext>
    {
        private readonly IntPtr _ptr;

        private JsSourceContext(IntPtr value)
        {
            _ptr = value;
        }

        /// <summary>
        /// A cookie of -1; the RunScript and ParseScript overloads without a source context pass
        /// this value.
        /// </summary>
        public static JsSourceContext None
        {
            get
            {
                return new JsSourceContext(new IntPtr(-1));
            }
        }

        public static bool operator ==(JsSourceContext left, JsSourceContext right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(JsSourceContext left, JsSourceContext right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// Example: None - 2 gives cookie -3, and None + 3 gives cookie 2.
        /// </summary>
        public static JsSourceContext operator -(JsSourceContext context, int offset)
        {
            return FromIntPtr(context._ptr - offset);
        }

        public static JsSourceContext Subtract(JsSourceContext context, int offset)
        {
            return context - offset;
        }

        /// <summary>
        /// Returns a new value; as with any struct, ctx-- reassigns the variable. Example: None
        /// decremented gives -2, and None incremented gives 0.
        /// </summary>
        public static JsSourceContext operator --(JsSourceContext context)
        {
            return FromIntPtr(context._ptr - 1);
        }

        public static JsSourceContext Decrement(JsSourceContext context)
        {
            return --context;
        }

        public static JsSourceContext operator +(JsSourceContext context, int offset)
        {
            return FromIntPtr(context._ptr + offset);
        }

        public static JsSourceContext Add(JsSourceContext context, int offset)
        {
            return context + offset;
        }

        public static JsSourceContext operator ++(JsSourceContext context)
        {
            return FromIntPtr(context._ptr + 1);
        }

        public static JsSourceContext Increment(JsSourceContext context)
        {
            return ++context;
        }

        public static JsSourceContext FromIntPtr(IntPtr cookie)
        {
            return new JsSourceContext(cookie);
        }

        public bool Equals(JsSourceContext other)
        {
            return _ptr == other._ptr;
        }

        /// <summary>
        /// A boxed JsSourceContext compares by pointer; null and other types are never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            return obj is JsSourceContext && Equals((JsSourceContext)obj);
        }

        public override int GetHashCode()
        {
            return _ptr.ToInt32();
        }
    }
}
