/*
 * Walks an XML text with XmlReader and turns each node into a call on a content handler: parsing
 * start and end, each element's start (with its attributes) and end, text and CDATA as chars,
 * whitespace, and processing instructions. Other node kinds produce no call. SecurityParser is its
 * own handler. LoadXml resets its state and parses a string. Each element start builds a
 * SecurityElement that becomes the root or a child of the element on top of the stack, and each
 * element end pops it. ToXml then returns that root.
 */
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Security;

namespace Mono.Xml
{
    /// <summary>
    /// Reads an XML text and reports its elements, text and processing instructions to a content
    /// handler, in document order. Comments are skipped.
    /// </summary>
    public class SmallXmlParser
    {
        public interface IContentHandler
        {
            void OnStartParsing(SmallXmlParser parser);
            void OnEndParsing(SmallXmlParser parser);
            void OnStartElement(string name, IAttrList attrs);
            void OnEndElement(string name);
            void OnProcessingInstruction(string name, string text);
            void OnChars(string text);
            void OnIgnorableWhitespace(string text);
        }

        public interface IAttrList
        {
            int Length { get; }
            string GetName(int i);
            string GetValue(int i);
        }

        class AttrList : IAttrList
        {
            public List<string> names = new List<string>();
            public List<string> values = new List<string>();
            public int Length { get { return names.Count; } }
            public string GetName(int i) { return names[i]; }
            public string GetValue(int i) { return values[i]; }
        }

        /// <summary>
        /// A malformed document throws SmallXmlParserException with its line and column.
        /// </summary>
        public void Parse(TextReader input, IContentHandler handler)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            handler.OnStartParsing(this);
            XmlReader reader = XmlReader.Create(input, settings);
            try
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            string name = reader.Name;
                            // Name and IsEmptyElement are read before the attribute loop, because
                            // MoveToNextAttribute leaves the reader on an attribute.
                            bool empty = reader.IsEmptyElement;
                            AttrList attrs = new AttrList();
                            while (reader.MoveToNextAttribute())
                            {
                                attrs.names.Add(reader.Name);
                                attrs.values.Add(reader.Value);
                            }
                            handler.OnStartElement(name, attrs);
                            // A self-closing element such as <a/> has no EndElement node, so its
                            // end is reported here to keep starts and ends paired.
                            if (empty)
                                handler.OnEndElement(name);
                            break;
                        case XmlNodeType.EndElement:
                            handler.OnEndElement(reader.Name);
                            break;
                        case XmlNodeType.Text:
                        case XmlNodeType.CDATA:
                            handler.OnChars(reader.Value);
                            break;
                        case XmlNodeType.Whitespace:
                        case XmlNodeType.SignificantWhitespace:
                            handler.OnIgnorableWhitespace(reader.Value);
                            break;
                        case XmlNodeType.ProcessingInstruction:
                            handler.OnProcessingInstruction(reader.Name, reader.Value);
                            break;
                    }
                }
            }
            catch (XmlException e)
            {
                // Only XmlException is converted, and OnEndParsing is not called once this is
                // thrown.
                throw new SmallXmlParserException(e.Message, e.LineNumber, e.LinePosition);
            }
            handler.OnEndParsing(this);
        }
    }

    /// <summary>
    /// Builds the System.Security.SecurityElement tree of an XML text: each element with its
    /// name, attributes and children.
    /// </summary>
    public class SecurityParser : SmallXmlParser, SmallXmlParser.IContentHandler
    {
        SecurityElement root;
        Stack<SecurityElement> stack = new Stack<SecurityElement>();

        public void LoadXml(string xml)
        {
            // Clearing here stops a new load from hanging elements under a previous tree or under
            // elements left on the stack by a failed parse.
            root = null;
            stack.Clear();
            Parse(new StringReader(xml), this);
        }

        public SecurityElement ToXml()
        {
            return root;
        }

        public void OnStartParsing(SmallXmlParser parser)
        {
        }

        public void OnEndParsing(SmallXmlParser parser)
        {
        }

        public void OnStartElement(string name, IAttrList attrs)
        {
            SecurityElement e = new SecurityElement(name);
            for (int i = 0; i < attrs.Length; i++)
                e.AddAttribute(attrs.GetName(i), attrs.GetValue(i));
            // With default settings the reader throws on a second top-level element before
            // reporting it, so every element after the root finds its open parent on the stack.
            if (root == null)
                root = e;
            else
                stack.Peek().AddChild(e);
            stack.Push(e);
        }

        public void OnEndElement(string name)
        {
            // The name is not checked, because the reader has already matched end tags to their
            // starts.
            stack.Pop();
        }

        public void OnProcessingInstruction(string name, string text)
        {
        }

        /// <summary>
        /// Text is dropped, so the built tree holds only element names, attributes and nesting.
        /// </summary>
        public void OnChars(string text)
        {
        }

        public void OnIgnorableWhitespace(string text)
        {
        }
    }
}
