namespace EapXmlRepository
{
    using System.Xml.Linq;

    /// <summary>
    /// EapXml - loads XML documents
    /// </summary>
    public static class EapXml
    {
        #region Methods

        /// <summary>
        /// LoadXDocumentNoValidate - parses XML text without validating it against a schema
        /// </summary>
        /// <param name="xml">XML text</param>
        /// <returns>the parsed document</returns>
        public static XDocument LoadXDocumentNoValidate(string xml)
        {
            return XDocument.Parse(xml);
        }
        #endregion Methods
    }
}
