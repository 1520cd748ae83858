/*
 * Keeps a text together with the local time at which the stamp was made.
 */
using System;  

namespace Support
{
    class LicenseStamp
    {
        private string _text;
        private DateTime _time = DateTime.Now;

        internal LicenseStamp(string text)
        {
            _time = DateTime.Now;   
            _text = text;            
        }
    }
}
