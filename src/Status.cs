/*
 * Holds a status message paired with a progress number, both fixed at construction and exposed
 * read-only; progress is stored as given, with no range check.
 */
using System;

namespace System
{
    public class Status
    {
        private string _statusText;
        private int _progress;

        public Status(string statusText, int progress)
        {
            _statusText = statusText;

            _progress = progress;
        }

        public string StatusText
        {
            get
            {
                return _statusText;
            }
        }

        public int Progress
        {
            get
            {
                return _progress;
            }
        }
    }
}
