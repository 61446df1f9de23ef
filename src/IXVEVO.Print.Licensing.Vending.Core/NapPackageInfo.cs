/*
 * Holds a package's SohHeader and exposes that header's version as an int.
 */
using System;

namespace LocksmithCore
{
    public class NapPackageInfo
    {
        SohHeader sohHeader;

        public NapPackageInfo()
        {
        }

        public SohHeader SohHeader
        {   
            get
            {
                return sohHeader;
            }
            set
            {
                sohHeader = value;
            }
        }

        public int Version
        {
            get
            {
                // The field stays null until SohHeader is set, so reading Version first throws a
                // NullReferenceException.
                return Convert.ToInt32(sohHeader.Version);
            }
        }
    }
}
