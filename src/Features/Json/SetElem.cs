/*
 * Plain holder of four public strings: key, path, value and options.
 */
namespace ZalmeMex.Features.Json
{
    public class SetElem
    {
        public string key;
        public string path;
        public string value;
        public string options;
    }
}
