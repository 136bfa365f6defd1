/*
 * A generic container that pairs a T0 value with a label and an enabled flag.
 */
using System;

namespace App.Sockets
{
    class Holder<T0>
    {
        public String Label;
        public Boolean IsEnabled;
        public T0 Value;

        public Holder()
        {

        }
    }
}
