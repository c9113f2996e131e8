/*
 * One entry of the URL check list: a URL fragment to match and an optional display name, which is
 * empty when the list line gives none.
 */
namespace proxy2
{
    /// <summary>
    /// URLのチェック用のクラス
    /// </summary>
    public sealed class CheckUrl
    {
        private string url;

        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        
        public CheckUrl()
            :this("","")
        {
        }

        public CheckUrl(string url, string name)
        {
            this.url = url;
            this.name = name;
        }
    }
}
