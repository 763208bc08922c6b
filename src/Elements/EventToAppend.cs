/*
 * Holds an element event together with the path string it is paired with; the constructor stores
 * both values as given.
 */
using ZalmeMex.Elements;

namespace ZalmeMex.Elements
{
    public class EventToAppend
    {
        public string _path;
        public ElementEvent _elementEvent;

        public EventToAppend(string path, ElementEvent elementEvent)
        {
            _path = "";
            _path = path;
            _elementEvent = elementEvent;
        }
    }

}
