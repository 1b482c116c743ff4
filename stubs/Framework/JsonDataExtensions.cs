// Stand-in for the Contains(string) of the LitJson build the game was written against; the
// LitJson package has the same test as ContainsKey.
namespace LitJson
{
    public static class JsonDataExtensions
    {
        public static bool Contains(this JsonData data, string key)
        {
            return data.ContainsKey(key);
        }
    }
}
