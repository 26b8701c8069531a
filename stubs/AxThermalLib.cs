// Stand-in for the Thermal/Novitus printer's ActiveX control (AxTHERMALLIBLib, a device that
// cannot be had here). It answers like a working, idle printer, numbers the receipts it closes and
// writes every call to the printout journal (PrintoutJournal.cs).
using System.Windows.Forms;
using PelneRel.Stubs;

namespace AxTHERMALLIBLib
{
    public class AxThermalLib : Control
    {
        private static int lastReceiptNumber;
        private bool open;
        private string answer;

        public int THLOpenPortEx(bool xonXoff, string port, int speed)
        {
            PrintoutJournal.Write("Thermal", $"open {port} {speed} xon/xoff {xonXoff}");
            open = true;
            return 0;
        }

        public string THLSendDLE()
        {
            return "ONL=1 PE/AKK=0 ERR=0";
        }

        public string THLSendENQ()
        {
            return "FSK=1 CMD=1 PAR=0 TRF=0";
        }

        /// <summary>
        /// Takes a raw frame; its answer is then read with THLReceive. 0 is success.
        /// </summary>
        public int THLSend(string frame, int a, int b)
        {
            if (!open)
            {
                return -1;
            }
            PrintoutJournal.Write("Thermal", frame);
            if (frame.StartsWith("#v"))
                answer = "1#RTHERMAL stand-in/";
            else if (frame.StartsWith("$g"))
                answer = "$G0/" + frame.Substring(frame.Length - 2, 1) + "/";
            else if (frame.EndsWith("#s"))
                answer = "1#X" + lastReceiptNumber + "/";
            else
                answer = "1";
            return 0;
        }

        public string THLReceive()
        {
            return answer;
        }

        public int LBTRSHDR(short lines, short mode, string a, string b, string c)
        {
            return Call($"begin, {lines} lines");
        }

        public int LBTRSLN(short number, short discountType, short a, string name, string quantity, string ptu, string price, string total, string discount, string b)
        {
            return Call($"line {number}: {name} x {quantity} {ptu} {price} = {total}, discount {discount}");
        }

        public int THLAddRab(short type, short a, string value, string b)
        {
            return Call($"discount {value}");
        }

        public int THLAddFormPlat(int type, string name, string value)
        {
            return Call($"payment {type} {name} {value}");
        }

        public int LBTRXEND1(short a, short b, short c, string footer, string paid, string d, string e, string register, string cashier)
        {
            lastReceiptNumber++;
            return Call($"end, footer {footer}, paid {paid}, register {register}, cashier {cashier}; receipt closed, number {lastReceiptNumber}");
        }

        public int LBTREXITCAN(int a, string b, string c, string d)
        {
            return Call("receipt cancelled");
        }

        public void THLClosePort()
        {
            Call("close");
            open = false;
        }

        private int Call(string line)
        {
            if (!open)
            {
                return -1;
            }
            PrintoutJournal.Write("Thermal", line);
            return 0;
        }
    }
}
