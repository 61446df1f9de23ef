/*
 * Parses device-import XML text into lists of DeviceImported records, with one parser for each of
 * two import formats that share a common base. Each constructor loads the whole text into an
 * XDocument once, and TryDevices can then be called on it. TryDevices visits every Device element
 * and reads named child elements, trimming their text. A missing child leaves the matching
 * property unset. If there are no Device elements, TryDevices returns false and a null list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.XPath;
using Common;
using Xtractor.DataAccess.DataEntities;

namespace LocksmithCore
{
    /// <summary>
    /// Subclasses use these two names as the element name of each device record and of its MAC
    /// address child.
    /// </summary>
    public abstract class ImportedDevices
    {
        public const String DeviceElement = "Device";
        public const String MacAddressElement = "MacAddress";

        public abstract Boolean TryDevices(out List<DeviceImported> devices);
    }

    public class LSImportDocument : ImportedDevices
    {
        public const String DeviceLSRootElement = "HP_IPSC_Devices";
        public const String DeviceNameElement = "DeviceName";
        public const String ModelElement = "Model";
        public const String IpAddressElement = "IpAddress";
        public const String HostnameElement = "HostName";

        private XDocument devDoc;

        /// <summary>
        /// The import text is parsed here, and every later TryDevices call reads this same
        /// document.
        /// </summary>
        public LSImportDocument(String importString)
        {
            devDoc = EapXmlRepository.EapXml.LoadXDocumentNoValidate(importString);
        }

        public override Boolean TryDevices(out List<DeviceImported> devices)
        {
            devices = new List<DeviceImported>();
            DeviceImported device;

            XElement element;
            // The "//" prefix matches Device elements at any depth. Each match adds one
            // DeviceImported, even when none of its children are present.
            foreach (XElement deviceElement in devDoc.XPathSelectElements("//" + DeviceElement))
            {
                device = new DeviceImported();

                // A bare name selects the first direct child with that name. When there is none,
                // the property keeps its default value.
                element = deviceElement.XPathSelectElement(IpAddressElement);
                if (element != null) 
                    device.IPAddress = element.Value.Trim();

                element = deviceElement.XPathSelectElement (HostnameElement);
                if (element != null) 
                    device.HostName = element.Value.Trim ();

                devices.Add(device);
            }

            Boolean success;
            if (devices.Count > 0)
                success = true;
            else
            {
                success = false;
                // An empty result comes back as false with a null list rather than an empty list,
                // so callers must check the return value before using devices.
                devices = null;
            }

            return success;
        }
    }


    public class WjaImportDocument : ImportedDevices
    {
        public const String DisplayNameElement = "DisplayName";
        public const String IPv4AddressElement = "IPv4Address";
        public const String IPHostnameElement = "IPHostname";

        const string WJA_STRIP_IN_XML_UNKNOWN = "&lt;Unknown&gt;";
        const string WJA_STRIP_IN_XML_NONE = "&lt;None&gt;";

        private XDocument devDoc;

        /// <summary>
        /// The placeholders are removed while still entity-escaped, so a plain text replace finds
        /// them. For example, &lt;IPHostname&gt;&amp;lt;Unknown&amp;gt;&lt;/IPHostname&gt; becomes
        /// an empty element, and HostName ends up as an empty string.
        /// </summary>
        public WjaImportDocument(String importString)
        {
            //Filter the odd values for duplicate replacment that may arise
            importString = importString.Replace(WJA_STRIP_IN_XML_UNKNOWN, String.Empty);
            importString = importString.Replace(WJA_STRIP_IN_XML_NONE, String.Empty);
            
            devDoc = EapXmlRepository.EapXml.LoadXDocumentNoValidate(importString);
        }

        public override Boolean TryDevices(out List<DeviceImported> devices)
        {
            devices = new List<DeviceImported>();
            DeviceImported device;
            XElement element;
            foreach (XElement deviceElement in devDoc.XPathSelectElements("//" + DeviceElement))
            {
                device = new DeviceImported();

                element = deviceElement.XPathSelectElement(MacAddressElement);
                if (element != null) 
                    device.MacAddress = element.Value.Trim();

                // The DisplayName text is stored as the device Model.
                element = deviceElement.XPathSelectElement(DisplayNameElement);
                if (element != null) 
                    device.Model = element.Value.Trim();

                element = deviceElement.XPathSelectElement(IPv4AddressElement);
                if (element != null) 
                    device.IPAddress = element.Value.Trim();

                element = deviceElement.XPathSelectElement(IPHostnameElement);
                if (element != null) 
                    device.HostName = element.Value.Trim();

                devices.Add(device);
            }

            Boolean success;
            if (devices.Count > 0)
                success = true;
            else
            {
                success = false;
                devices = null;
            }

            return success;
        }

    }
}
