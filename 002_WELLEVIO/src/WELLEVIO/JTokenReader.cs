/*
 * Loads JSON content through the content pipeline by reading one stored string and parsing it into
 * a JToken.
 */
using Microsoft.Xna.Framework.Content;

using Newtonsoft.Json.Linq;

namespace WELLEVIO
{
    public class JTokenReader : ContentTypeReader<JToken>
    {
        protected override JToken Read(ContentReader reader, JToken existingInstance)
        {
            var s = reader.ReadString();
            return JToken.Parse(s);
        }
    }
}
