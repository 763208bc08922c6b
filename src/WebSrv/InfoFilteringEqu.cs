/*
 * Builds equipment filter settings from the request parameters in the Hash of an
 * InfoForResponseGeneration, keeping the defaults for any parameter that is absent.
 */
using System.Collections.Generic;
using ZalmeMex.Elements;

namespace ZalmeMex.WebSrv
{
    public class InfoFilteringEqu
    {
        /// <summary>
        /// Доступные типы оборудования для фильтрации
        /// </summary>
        public List<string> EquTypes;

        /// <summary>
        /// Доступные пути подключения для фильтрации
        /// </summary>
        public string EquPath;

        /// <summary>
        /// Доступные глубины для фильтрации
        /// </summary>
        public uint EquMaxLevel;

        public InfoFilteringEqu(InfoForResponseGeneration info)
        {
            EquPath = "";
            EquMaxLevel = 10;

            // EquTypes stays null when equ_type is missing, and Split keeps empty items, so "a,,b"
            // gives three entries.
            if (info.Hash.Contains("equ_type"))
            {
                EquTypes = new List<string>(((string)info.Hash["equ_type"]).Split(','));
            }
            if (info.Hash.Contains("equ_max_level"))
            {
                var str = ((string)info.Hash["equ_max_level"]);
                // EquMaxLevel starts at 10 and is passed by ref with the bounds 0 and 100.
                SomeFunctions.TryParseAndWriteUInt(str, ref EquMaxLevel, 0, 100);
            }
            if (info.Hash.Contains("equ_path"))
            {
                EquPath = (string)info.Hash["equ_path"];
            }
        }
    }
}
