/*
 * Serves one Telnet client on a background thread that the constructor starts. The accepted socket
 * is wrapped in a stream that owns it, so closing the stream also closes the socket. Serve
 * prompts, reads one line at a time and hands each to Execute until the client leaves, the stream
 * ends or an I/O error occurs. Execute answers quit and help by itself. For any other command it
 * reads the site from the shared globals and passes the chosen equipment to EquipmentTelnet, which
 * writes through the public Writer.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Telnet
{
    /// <summary>
    /// One client of the Telnet server, served on its own thread: each line is a command, and the
    /// tables of an equipment are dumped as text by EquipmentTelnet.
    /// </summary>
    public class TelnetConnection
    {
        private readonly Socket _socket;
        private readonly CompasGlobals _compasGlobals;
        private readonly NetworkStream _stream;

        /// <summary>
        /// Text sent to the client, one CRLF line at a time.
        /// </summary>
        public StreamWriter Writer;

        public TextReader Reader;

        public TelnetConnection(Socket socket, CompasGlobals compasGlobals)
        {
            _socket = socket;
            _compasGlobals = compasGlobals;
            _stream = new NetworkStream(socket, true);
            // No byte order mark is sent, and AutoFlush makes the prompt, which is written without
            // a line end, reach the client before ReadLine blocks.
            Writer = new StreamWriter(_stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\r\n" };
            Reader = new StreamReader(_stream, Encoding.UTF8);
            // The thread starts last so that Serve sees Writer and Reader already set; as a
            // background thread it does not keep the process alive.
            new Thread(Serve) { IsBackground = true, Name = "Telnet" }.Start();
        }

        private void Serve()
        {
            try
            {
                Writer.WriteLine("Type help for the commands.");
                while (true)
                {
                    Writer.Write("> ");
                    string line = Reader.ReadLine();
                    // ReadLine gives null once the client has closed its side of the connection.
                    if (line == null)
                    {
                        break;
                    }
                    if (!Execute(line.Trim()))
                    {
                        break;
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                // This runs on every way out of the loop, including quit, end of stream and a
                // dropped client; because the stream owns the socket, it also closes the
                // connection.
                _stream.Close();
            }
        }

        /// <summary>
        /// Runs one command; false when the client asked to leave.
        /// </summary>
        private bool Execute(string line)
        {
            // Spaces and tabs both separate words and empty entries are dropped, so a blank line
            // yields no words and just gets a new prompt.
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }
            string command = words[0].ToLowerInvariant();
            if (command == "quit" || command == "exit")
            {
                Writer.WriteLine("Bye.");
                return false;
            }
            if (command == "help")
            {
                Writer.WriteLine("list                       the equipments and their short names");
                Writer.WriteLine("desc|alarm|event|data|config|control [short name]");
                Writer.WriteLine("                           a table of the equipment (the site when no name is given)");
                Writer.WriteLine("quit                       close the connection");
                return true;
            }

            // Only quit and help work before a site exists; every other command, unknown ones
            // included, stops here with No site yet.
            Equipment site = _compasGlobals.Site;
            if (site == null)
            {
                Writer.WriteLine("No site yet.");
                return true;
            }
            if (command == "list")
            {
                WriteTree(site, string.Empty, 0);
                return true;
            }

            // The name is looked up before the command is checked, so an unknown command with an
            // unknown name reports the missing equipment; words after the second are ignored.
            Equipment equ = words.Length > 1 ? site.GetSubEquipmentByShort(words[1]) : site;
            if (equ == null)
            {
                Writer.WriteLine("No equipment " + words[1] + ".");
                return true;
            }
            switch (command)
            {
                case "desc":
                    EquipmentTelnet.OutputTableDescription(equ, this);
                    break;
                case "alarm":
                    EquipmentTelnet.OutputTableAlarm(equ, this);
                    break;
                case "event":
                    EquipmentTelnet.OutputTableEvent(equ, this);
                    break;
                case "data":
                    EquipmentTelnet.OutputTableData(equ, this);
                    break;
                case "config":
                    EquipmentTelnet.OutputTableConfiguration(equ, this);
                    break;
                case "control":
                    EquipmentTelnet.OutputTableControl(equ, this);
                    break;
                default:
                    Writer.WriteLine("Unknown command " + words[0] + ", type help.");
                    break;
            }
            return true;
        }

        private void WriteTree(Equipment equ, string parentShortName, int level)
        {
            // Names build up level by level: a site whose relative short name is S, with a
            // sub-equipment B1, prints S, then a line SB1 indented by two spaces. PadRight only
            // pads, so names over 30 characters push the display name right.
            string shortName = parentShortName + equ.GetRelShortName();
            Writer.WriteLine(new string(' ', level * 2) + shortName.PadRight(30) + equ.StdInfo.DisplayName);
            foreach (Equipment sub in equ.ListOfSubEquipment)
            {
                WriteTree(sub, shortName, level + 1);
            }
        }
    }
}
