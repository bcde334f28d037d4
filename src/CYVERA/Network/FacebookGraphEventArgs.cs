/*
 * Event data wrapping a graph result; Value is null unless the object is a Hashtable.
 */
using System;
using System.Collections;

namespace CYVERA.Network
{
    public class FacebookGraphEventArgs:EventArgs
    {
        public FacebookGraphEventArgs ( object graphObject )
        {
            Value = graphObject as Hashtable;
        }

        public Hashtable Value { get; private set; }


    }
}
