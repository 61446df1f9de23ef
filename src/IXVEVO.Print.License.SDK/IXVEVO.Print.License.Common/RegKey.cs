namespace IXVEVO.Print.License.Common
{
    using System;

    /// <summary>
    /// RegKey - marks a service registration value
    /// </summary>
    public class RegKey : Attribute
    {
    }
}
