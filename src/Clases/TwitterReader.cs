using System;
using System.Linq;
using System.Net;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Globalization;

namespace FendaLia.Clases
{
    ///<summary>
    /// Represents a single status update
    ///</summary>
    public class TwitterStatus
    {
        ///<summary>
        /// The created date. Ex: "Sat May 09 17:58:22 +0000 2009"
        ///</summary>
        public string DateCreated { get; set; }
        /// <summary>
        /// All values are kept as the raw XML text; a missing element becomes "".
        /// </summary>
        public  string Id { get; set; }
        public string Message { get; set; }
        public string Source { get; set; }
        public string Truncated { get; set; }
        public string InReplyToStatusId { get; set; }
        public  string InReplyToUserId { get; set; }
        public string Favorited { get; set; }
        public string InReplyToScreenName { get; set; }
        public string RetweetCount { get; set; }
        public string Retweeted { get; set; }
        /// <summary>
        /// Null when the status has no user element.
        /// </summary>
        public TwitterUser User { get; internal set; }
    }

    ///<summary>
    /// A Twitter user object. Includes the status (last updated message)
    ///</summary>
    public class TwitterUser
    {
        ///<summary>
        /// Twitter ID
        ///</summary>
        public string Id{ get; set; }
        ///<summary>
        /// A name (defined by user)
        ///</summary>
        public string Name { get; set; }
        ///<summary>
        /// Screen name
        ///</summary>
        public string ScreenName { get; set; }
        ///<summary>
        /// Location (defined by user)
        ///</summary>
        public string Location { get; set; }
        ///<summary>
        /// Profile description (defined by user)
        ///</summary>
        public string Description { get; set; }
        ///<summary>
        /// Profile Image URL
        ///</summary>
        public  Uri ProfileImageUrl { get; set; }
        ///<summary>
        /// Website (defined by user)
        ///</summary>
        public  Uri Url { get; set; }
        /// <summary>
        /// Raw XML text, as with the status fields; "" when the element is absent.
        /// </summary>
        public string Protected { get; set; }
        public string FollowersCount { get; set; }
        public string ProfileBackgroundColor { get; set; }
        public string ProfileTextColor { get; set; }
        public string ProfileLinkColor { get; set; }
        public string ProfileSidebarFillColor { get; set; }
        public string ProfileSidebarBorderColor { get; set; }
        public string FriendsCount { get; set; }
        public string CreatedAt { get; set; }
        public string FavouritesCount { get; set; }
        public string UtcOffset { get; set; }
        public string TimeZone { get; set; }
        public  Uri ProfileBackgroundImageUrl { get; set; }
        public string ProfileBackgroundTile { get; set; }
        public string ProfileUseBackgroundImage { get; set; }
        public string Notifications { get; set; }
        public string GeoEnabled { get; set; }
        public string Verified { get; set; }
        public string Following { get; set; }
        public string StatusesCount { get; set; }
        public string Lang { get; set; }
        public string ContributorsEnabled { get; set; }
        public string FollowRequestSent { get; set; }
        public string ListedCount { get; set; }
        public string ShowAllInlineMedia { get; set; }
    }

    ///<summary>
    /// Reads from your twitter account
    ///</summary>
    public class TwitterReader
    {
        /// <summary>
        /// Fixed culture so the numbers in the URL and the anchor markup never depend on the
        /// machine's regional settings.
        /// </summary>
        private readonly CultureInfo _culture = new CultureInfo("en-GB");
        ///<summary>
        /// Gets the last x messages for an account. Ex:
        ///</summary>
        ///<param name="screenName">twitter screen name</param>
        ///<param name="count">last x messages</param>
        ///<param name="anchorLinks">Flag to wrap urls in message in anchors instead of leaving it raw e.g. http//u.nu/fafd --> <a href="http//u.nu/fafd">http//u.nu/fafd</a></param>
        public Collection<TwitterStatus> GetLatestMessages(string screenName, int count, bool anchorLinks)
        {
            //restrict the request to 200 entries 
            count = count > 200 ? 200 : count < 1 ? 1 : count;
            // The screen name goes into the query without URL encoding.
            var twitterUrl = new Uri(String.Format(_culture, "http://twitter.com/statuses/user_timeline.xml?screen_name={0}&count={1}", screenName, count));

            return GetLatestMessages(twitterUrl, anchorLinks);
        }
        ///<summary>
        /// Gets the last x messages for an account. Ex:
        ///</summary>
        ///<param name="userId">twitter user id</param>
        ///<param name="count">last x messages</param>
        ///<param name="anchorLinks">Flag to wrap urls in message in anchors instead of leaving it raw e.g. http//u.nu/fafd --> <a href="http//u.nu/fafd">http//u.nu/fafd</a></param>
        public Collection<TwitterStatus> GetLatestMessages(long userId, int count, bool anchorLinks)
        {
            //restrict the request to 200 entries 
            count = count > 200 ? 200 : count < 1 ? 1 : count;
            var twitterUrl = new Uri(String.Format(_culture, "http://twitter.com/statuses/user_timeline.xml?user_id={0}&count={1}", userId, count));

            return GetLatestMessages(twitterUrl, anchorLinks);
        }

        /// <summary>
        /// Loads the whole XML timeline and maps each status element. Network and XML errors
        /// propagate to the caller.
        /// </summary>
        private Collection<TwitterStatus> GetLatestMessages(Uri twitterUrl, bool anchorLinks)
        {
            using (WebResponse response = WebRequest.Create(twitterUrl).GetResponse())
            {
                using (var reader = System.Xml.XmlReader.Create(response.GetResponseStream()))
                {
                    var doc = XDocument.Load(reader);

                    //see http://apiwiki.twitter.com/REST+API+Documentation#gettingtheconversationthreadforapost for for info on what the XML contains

                    var statii = doc.Descendants("status").Select(d => new TwitterStatus
                                                                           {
                                                                               DateCreated = ReadSafe(d, "created_at"),
                                                                               Id = ReadSafe(d, "id"),
                                                                               Message = anchorLinks ? ReplaceUrlsWithAnchors(ReadSafe(d, "text")) : ReadSafe(d, "text"),//do we wrap the url in the message as an anchor?
                                                                               Source = ReadSafe(d, "source"),
                                                                               Truncated = ReadSafe(d, "truncated"),
                                                                               InReplyToStatusId = ReadSafe(d, "in_reply_to_status_id"),
                                                                               InReplyToUserId = ReadSafe(d, "in_reply_to_user_id"),
                                                                               Favorited = ReadSafe(d, "favorited"),
                                                                               InReplyToScreenName = ReadSafe(d, "in_reply_to_screen_name"),
                                                                               RetweetCount = ReadSafe(d, "retweet_count"),
                                                                               Retweeted = ReadSafe(d, "retweeted"),
                                                                               User = GetUserDetails(d)
                                                                           })
                                                .ToList();

                    return new Collection<TwitterStatus>(statii);
                }
            }
        }

        /// <summary>
        /// Only direct children are read; a missing element gives "" rather than null.
        /// </summary>
        private static string ReadSafe(XContainer element, string key)
        {
            var node = element.Element(key);
            return node == null ? "" : node.Value;
        }

        /// <summary>
        /// An empty or missing address, such as a user with no website, gives null.
        /// </summary>
        private static Uri ReadUri(XContainer element, string key)
        {
            string url = ReadSafe(element, key);
            return url == "" ? null : new Uri(url);
        }

        /// <summary>
        /// The message is HTML-encoded first, so its own markup shows as text. Each URL is then
        /// wrapped once, where it stands.
        /// </summary>
        private string ReplaceUrlsWithAnchors(string message)
        {  
            return Regex.Replace(WebUtility.HtmlEncode(message), @"(http|https):\/\/[\w\-_]+(\.[\w\-_]+)+([\w\-\.,@?^=%&amp;:/~\+#]*[\w\-\@?^=%&amp;/~\+#])?",
                match => String.Format(_culture, "<a href=\"{0}\">{0}</a>", match));
        }

        /// <summary>
        /// Takes the first user element under the status, or null if there is none.
        /// </summary>
        private static TwitterUser GetUserDetails(XContainer element)
        {
            var users = element.Descendants("user").Select(d => new TwitterUser
                               {
                                   Id = ReadSafe(d, "id"),
                                   Location = ReadSafe(d, "location"),
                                   Name = ReadSafe(d, "name"),
                                   ScreenName = ReadSafe(d, "screen_name"),
                                   Description = ReadSafe(d, "description"),
                                   ProfileImageUrl = ReadUri(d, "profile_image_url"),
                                   Url = ReadUri(d, "url"),
                                   Protected = ReadSafe(d, "protected"),
                                   FollowersCount = ReadSafe(d, "followers_count"),
                                   ProfileBackgroundColor = ReadSafe(d, "profile_background_color"),
                                   ProfileTextColor = ReadSafe(d, "profile_text_color"),
                                   ProfileLinkColor = ReadSafe(d, "profile_link_color"),
                                   ProfileSidebarFillColor = ReadSafe(d, "profile_sidebar_fill_color"),
                                   ProfileSidebarBorderColor = ReadSafe(d, "profile_sidebar_border_color"),
                                   FriendsCount = ReadSafe(d, "friends_count"),
                                   CreatedAt = ReadSafe(d, "created_at"),
                                   FavouritesCount = ReadSafe(d, "favourites_count"),
                                   UtcOffset = ReadSafe(d, "utc_offset"),
                                   TimeZone = ReadSafe(d, "time_zone"),
                                   ProfileBackgroundImageUrl = ReadUri(d, "profile_background_image_url"),
                                   ProfileBackgroundTile = ReadSafe(d, "profile_background_tile"),
                                   ProfileUseBackgroundImage = ReadSafe(d, "profile_use_background_image"),
                                   Notifications = ReadSafe(d, "notifications"),
                                   GeoEnabled = ReadSafe(d, "geo_enabled"),
                                   Verified = ReadSafe(d, "verified"),
                                   Following = ReadSafe(d, "following"),
                                   StatusesCount = ReadSafe(d, "statuses_count"),
                                   Lang = ReadSafe(d, "lang"),
                                   ContributorsEnabled = ReadSafe(d, "contributors_enabled"),
                                   FollowRequestSent = ReadSafe(d, "follow_request_sent"),
                                   ListedCount = ReadSafe(d, "listed_count"),
                                   ShowAllInlineMedia = ReadSafe(d, "show_all_inline_media")
                               }).FirstOrDefault();
            return users;
        }
    }
}
