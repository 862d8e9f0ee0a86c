/*
 * Pulls items out of page text with regular expressions held in seven settable pattern properties,
 * one per kind of item: links, e-mail addresses, phones, faxes, pictures, videos and a
 * caller-defined custom kind. Each kind has an Extract method that returns every match as a string
 * array and an IsValid method that reports whether any match exists. All matching ignores letter
 * case. A pattern must be assigned before its methods are used; the Extract methods turn any error
 * into a null return, while the IsValid methods let exceptions reach the caller.
 */
using System.Text.RegularExpressions;

namespace Fennevo.Library.WebSite
{
    public class Scrapper
    {
        #region public methods

        /// <summary>
        /// Collects every non-overlapping match of LinkRegex in webcontent, from left to right.
        /// Returns an empty array when nothing matches, and null when webcontent or LinkRegex is
        /// null or the pattern is not a valid expression.
        /// </summary>
        public string[] ExtractLinks(string webcontent)
        {
            try
            {
                MatchCollection matchCollection = Regex.Matches(webcontent, this.LinkRegex, RegexOptions.IgnoreCase);
                // The array is sized from the match count, so with three matches i runs 0, 1, 2
                // and fills it exactly.
                string[] matchedResults = new string[matchCollection.Count];
                int i = 0;
                foreach (Match match in matchCollection)
                {
                    // ToString gives the whole matched text, not any capture group inside the
                    // pattern.
                    matchedResults[i] = match.ToString();
                    i++;
                }
                return matchedResults;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same steps as ExtractLinks but with EmailRegex; null input, a null pattern or an invalid
        /// pattern yields null.
        /// </summary>
        public string[] ExtractEmails(string webcontent)
        {
            try
            {
                MatchCollection matchCollection = Regex.Matches(webcontent, this.EmailRegex, RegexOptions.IgnoreCase);
                string[] matchedResults = new string[matchCollection.Count];
                int i = 0;
                foreach (Match match in matchCollection)
                {
                    matchedResults[i] = match.ToString();
                    i++;
                }
                return matchedResults;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same steps using ImageRegex, so what counts as a picture reference depends entirely on
        /// that pattern.
        /// </summary>
        public string[] ExtractImages(string webcontent)
        {
            try
            {
                MatchCollection matchCollection = Regex.Matches(webcontent, this.ImageRegex, RegexOptions.IgnoreCase);
                string[] matchedResults = new string[matchCollection.Count];
                int i = 0;
                foreach (Match match in matchCollection)
                {
                    matchedResults[i] = match.ToString();
                    i++;
                }
                return matchedResults;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same steps using PhoneRegex.
        /// </summary>
        public string[] ExtractPhones(string webcontent)
        {
            try
            {
                MatchCollection matchCollection = Regex.Matches(webcontent, this.PhoneRegex, RegexOptions.IgnoreCase);
                string[] matchedResults = new string[matchCollection.Count];
                int i = 0;
                foreach (Match match in matchCollection)
                {
                    matchedResults[i] = match.ToString();
                    i++;
                }
                return matchedResults;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same steps using FaxRegex; because the phone and fax patterns are separate, a number
        /// appears in both results whenever both patterns match it.
        /// </summary>
        public string[] ExtractFaxes(string webcontent)
        {
            try
            {
                MatchCollection matchCollection = Regex.Matches(webcontent, this.FaxRegex, RegexOptions.IgnoreCase);
                string[] matchedResults = new string[matchCollection.Count];
                int i = 0;
                foreach (Match match in matchCollection)
                {
                    matchedResults[i] = match.ToString();
                    i++;
                }
                return matchedResults;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same steps using VideoRegex.
        /// </summary>
        public string[] ExtractVideos(string webcontent)
        {
            try
            {
                MatchCollection matchCollection = Regex.Matches(webcontent, this.VideoRegex, RegexOptions.IgnoreCase);
                string[] matchedResults = new string[matchCollection.Count];
                int i = 0;
                foreach (Match match in matchCollection)
                {
                    matchedResults[i] = match.ToString();
                    i++;
                }
                return matchedResults;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same steps using CustomRegex, so the caller can extract any kind of item.
        /// </summary>
        public string[] ExtractCustoms(string webcontent)
        {
            try
            {
                MatchCollection matchCollection = Regex.Matches(webcontent, this.CustomRegex, RegexOptions.IgnoreCase);
                string[] matchedResults = new string[matchCollection.Count];
                int i = 0;
                foreach (Match match in matchCollection)
                {
                    matchedResults[i] = match.ToString();
                    i++;
                }
                return matchedResults;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns true if LinkRegex matches anywhere in webcontent, not necessarily the whole
        /// string, unless the pattern itself is anchored with ^ and $. A null webcontent or
        /// pattern, or an invalid pattern, throws here instead of returning false.
        /// </summary>
        public bool IsValidLink(string webcontent)
        {
            // The pattern is compiled again on each call, so a changed LinkRegex takes effect at
            // once.
            Regex regex = new Regex(this.LinkRegex, RegexOptions.IgnoreCase);
            if(regex.IsMatch(webcontent))
                return true;
            return false;
        }

        /// <summary>
        /// Same check with EmailRegex; with an unanchored pattern, text that merely contains an
        /// address somewhere also passes.
        /// </summary>
        public bool IsValidEmail(string webcontent)
        {
            Regex regex = new Regex(this.EmailRegex, RegexOptions.IgnoreCase);
            if(regex.IsMatch(webcontent))
                return true;
            return false;
        }

        /// <summary>
        /// Same check with PhoneRegex.
        /// </summary>
        public bool IsValidPhone(string webcontent)
        {
            Regex regex = new Regex(this.PhoneRegex, RegexOptions.IgnoreCase);
            if(regex.IsMatch(webcontent))
                return true;
            return false;
        }

        /// <summary>
        /// Same check with FaxRegex.
        /// </summary>
        public bool IsValidFax(string webcontent)
        {
            Regex regex = new Regex(this.FaxRegex, RegexOptions.IgnoreCase);
            if(regex.IsMatch(webcontent))
                return true;
            return false;
        }

        /// <summary>
        /// Same check with ImageRegex.
        /// </summary>
        public bool IsValidImage(string webcontent)
        {
            Regex regex = new Regex(this.ImageRegex, RegexOptions.IgnoreCase);
            if (regex.IsMatch(webcontent))
                return true;
            return false;
        }

        /// <summary>
        /// Same check with VideoRegex.
        /// </summary>
        public bool IsValidVideo(string webcontent)
        {
            Regex regex = new Regex(this.VideoRegex, RegexOptions.IgnoreCase);
            if (regex.IsMatch(webcontent))
                return true;
            return false;
        }

        /// <summary>
        /// Same check with CustomRegex.
        /// </summary>
        public bool IsValidCustoms(string webcontent)
        {
            Regex regex = new Regex(this.CustomRegex, RegexOptions.IgnoreCase);
            if (regex.IsMatch(webcontent))
                return true;
            return false;
        }

        #endregion

        #region public attributes

        /// <summary>
        /// Pattern properties start as null, so a method whose pattern was never set fails as
        /// described above.
        /// </summary>
        public string LinkRegex
        { 
            get; 
            set; 
        }

        public string EmailRegex
        { 
            get; 
            set; 
        }

        public string PhoneRegex
        { 
            get; 
            set; 
        }

        public string FaxRegex
        { 
            get; 
            set; 
        }

        public string ImageRegex
        { 
            get; 
            set; 
        }

        public string VideoRegex
        { 
            get; 
            set; 
        }

        public string CustomRegex
        { 
            get; 
            set;
        }

        #endregion
    }
}
