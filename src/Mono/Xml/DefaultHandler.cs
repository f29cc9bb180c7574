/*
 * Provides a parser content handler that ignores every parse event, and an exception type that
 * carries the line and column where parsing failed.
 */
using System.Xml.Serialization;

namespace Mono.Xml
{
    internal class DefaultHandler : SmallXmlParser.IContentHandler
	{
		public DefaultHandler ()
		{
		}
		public void OnStartParsing (SmallXmlParser parser)
		{
        }
		public void OnEndParsing (SmallXmlParser parser)
		{
        }
		public void OnStartElement (string name, SmallXmlParser.IAttrList attrs)
		{
        }
		public void OnEndElement (string name)
		{
        }
		public void OnChars (string s)
		{
        }

		// I have not encountered any spec that says
		// ignorable whitespaces should be reported.
		public void OnIgnorableWhitespace (string s)
		{
        }
		public void OnProcessingInstruction (string name, string text)
		{
        }
	}
    internal class SmallXmlParserException : System.SystemException
    {
        private int line;
        private int column;
        public SmallXmlParserException(string msg, int line, int column):
            base(string.Format("{0}. At ({1},{2})", msg, line, column))
        {
            this.line = line;
            this.column = column;
        }
        public int Line
        {
            get
            {
                return line;
            }
        }
        public int Column
        {
            get
            {
                return column;
            }
        }
    }
}
