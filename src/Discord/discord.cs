/*
 * Models a Discord webhook-style message and its embed parts as plain structs, each able to render
 * itself as compact JSON through Utils.StructToJson. A DiscordMessage carries an array of
 * DiscordEmbed, and each embed nests optional footer, media, provider, author and field structs.
 * Fill these structs, then call ToString on the outer one to get its JSON text.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Discord
{
    public struct DiscordMessage
    {
        public string Content;
        public bool TTS;
        public string Username;
        public string AvatarUrl;
        /// <summary>
        /// Struct fields default to null, so Embeds stays null until an array is assigned.
        /// </summary>
        public DiscordEmbed[] Embeds;

        public override string ToString()
        {
            // Formatting.None writes the JSON with no indentation or line breaks, so the text fits
            // on one line.
            return Utils.StructToJson(this).ToString(Formatting.None);
        }
    }

    public struct DiscordEmbed
    {
        public string Title;
        public string Description;
        public string Url;
        /// <summary>
        /// Timestamp, Color and the nested struct fields below are nullable, so null marks a part
        /// left unset, as distinct from a zero or default value.
        /// </summary>
        public DateTime? Timestamp;
        public int? Color;
        public EmbedFooter? Footer;
        public EmbedMedia? Image;
        public EmbedMedia? Thumbnail;
        public EmbedMedia? Video;
        public EmbedProvider? Provider;
        public EmbedAuthor? Author;
        public EmbedField[] Fields;

        public override string ToString()
        {
            return Utils.StructToJson(this).ToString(Formatting.None);
        }
    }

    public struct EmbedFooter
    {
        public string Text;
        public string IconUrl;
        public string ProxyIconUrl;

        public override string ToString()
        {
            return Utils.StructToJson(this).ToString(Formatting.None);
        }
    }

    public struct EmbedMedia
    {
        public string Url;
        public string ProxyUrl;
        public int? Height;
        public int? Width;

        public override string ToString()
        {
            return Utils.StructToJson(this).ToString(Formatting.None);
        }
    }

    public struct EmbedProvider
    {
        public string Name;
        public string Url;

        public override string ToString()
        {
            return Utils.StructToJson(this).ToString(Formatting.None);
        }
    }

    public struct EmbedAuthor
    {
        public string Name;
        public string Url;
        public string IconUrl;
        public string ProxyIconUrl;

        public override string ToString()
        {
            return Utils.StructToJson(this).ToString(Formatting.None);
        }
    }

    public struct EmbedField
    {
        public string Name;
        public string Value;
        /// <summary>
        /// InLine is a plain bool, so a field that never sets it is false.
        /// </summary>
        public bool InLine;

        public override string ToString()
        {
            return Utils.StructToJson(this).ToString(Formatting.None);
        }
    }
}
