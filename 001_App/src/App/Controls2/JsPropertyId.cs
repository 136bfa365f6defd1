/*
 * Wraps a native property id handle with value equality, so two ids are equal when their pointers
 * match; FromName and Name convert between ids and names through EngineApi.
 */
using System;

namespace App.Controls2
{
    public struct JsPropertyId : IEquatable<JsPropertyId>
    {
        private readonly IntPtr _ptr;

        internal JsPropertyId(IntPtr value)
        {
            _ptr = value;
        }

        /// <summary>
        /// A zero handle that stands for no property id.
        /// </summary>
        public static JsPropertyId Invalid
        {
            get { return new JsPropertyId(IntPtr.Zero); }
        }

        public string Name
        {
            get
            {
                string ret;
                EngineApi.ThrowIfError(EngineApi.JsGetPropertyNameFromId(this, out ret));
                return ret;
            }
        }

        public static JsPropertyId FromName(string name)
        {
            JsPropertyId ret;
            EngineApi.ThrowIfError(EngineApi.JsGetPropertyIdFromName(name, out ret));
            return ret;
        }

        public static bool operator ==(JsPropertyId left, JsPropertyId right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(JsPropertyId left, JsPropertyId right)
        {
            return !left.Equals(right);
        }

        public bool Equals(JsPropertyId other)
        {
            return this._ptr == other._ptr;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is JsPropertyId && Equals((JsPropertyId)obj);
        }

        public override int GetHashCode()
        {
            return this._ptr.GetHashCode();
        }

        /// <summary>
        /// Calls the native name lookup on every use, so even printing an id needs a working
        /// engine.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
