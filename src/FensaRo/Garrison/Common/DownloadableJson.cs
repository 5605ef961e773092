namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// A data table: its file name, where it is downloaded from and where it is kept.
    /// </summary>
    public class DownloadableJson
    {
        public string Name { get; private set; }
        public string Url { get; private set; }

        public string Fullpath
        {
            get { return CONST.JSON.ROOT + Name; }
        }

        public DownloadableJson(string name, string url)
        {
            Name = name;
            Url = url;
        }
    }
}
