// Stand-in for the Posnet printer's ActiveX control (AxPosnetLib, a device that cannot be had
// here). It answers like a working, idle printer, numbers the receipts it closes and writes every
// call and frame to the printout journal (PrintoutJournal.cs).
using System.Linq;
using System.Windows.Forms;
using PelneRel.Stubs;

namespace AxPosnetLib
{
    public class AxPosnetLib : Control
    {
        private static int lastReceiptNumber;
        private bool connected;
        private string answer;

        public int ConnectCom(string port, int speed, short flowControl)
        {
            PrintoutJournal.Write("Posnet", $"connect {port} {speed} flow {flowControl}");
            connected = true;
            return 0;
        }

        public int ConnectTcp(string host, int port)
        {
            PrintoutJournal.Write("Posnet", $"connect {host}:{port}");
            connected = true;
            return 0;
        }

        /// <summary>
        /// Takes a frame; its answer is then read with ReceiveFrame. 0 is success.
        /// </summary>
        public int SendFrame(string requestId, string requestParams)
        {
            if (!connected)
            {
                return -1;
            }
            PrintoutJournal.Write("Posnet", requestId + " " + requestParams);
            string fields;
            switch (requestId)
            {
                case "!sdev": fields = "ds0\tqeT"; break;
                case "strns": fields = "to0"; break;
                case "getrealid": fields = "nmPOSNET stand-in"; break;
                case "dbchkplu": fields = "blF\tvv" + GetParamValue(requestParams, "vt"); break;
                case "trend":
                    lastReceiptNumber++;
                    PrintoutJournal.Write("Posnet", "receipt closed, number " + lastReceiptNumber);
                    fields = "";
                    break;
                case "scnt": fields = "hn" + lastReceiptNumber; break;
                default: fields = ""; break;
            }
            answer = "@1\t?0" + (fields.Length > 0 ? "\t" + fields : "");
            return 0;
        }

        public string ReceiveFrame()
        {
            return answer;
        }

        /// <summary>
        /// A field of a frame is its name followed by its value; fields are split by tabs.
        /// </summary>
        public string GetParamValue(string frame, string name)
        {
            return frame?.Split('\t').FirstOrDefault(f => f.StartsWith(name))?.Substring(name.Length);
        }

        public string GetErrText(int error)
        {
            return "błąd " + error;
        }

        public void CleanUp()
        {
            answer = null;
        }

        public void Disconnect()
        {
            if (connected)
            {
                PrintoutJournal.Write("Posnet", "disconnect");
            }
            connected = false;
        }
    }
}
