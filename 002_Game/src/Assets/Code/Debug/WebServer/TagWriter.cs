/*
 * Writes an HTML-style element into a StringBuilder. The constructor appends the opening tag and a
 * line break, and Dispose appends the matching closing tag, so a using block brackets whatever is
 * written inside it.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Assets.Code.Debug.WebServer
{
    public class TagWriter : IDisposable {
        private readonly string _tag;
        private readonly StringBuilder _builder;

        public TagWriter(StringBuilder builder, string tag, Dictionary<string, string> attributes = null)  {
            _tag = tag;
            _builder = builder;
            builder.Append("<" +tag);
            if (attributes != null) {
                foreach (var attrib in attributes) {
                    // Values go in exactly as given, without quotes: tag div with attribute class
                    // set to a yields <div class=a>.
                    builder.AppendFormat(" {0}={1}", attrib.Key, attrib.Value);
                }
            }
            
            builder.AppendLine(">");
        }

        public void Dispose() {
            _builder.AppendLine("</" + _tag+ ">");
        }
	}
}
