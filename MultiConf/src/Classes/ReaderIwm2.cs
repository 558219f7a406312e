/*
 * Base for readers driven by a text console. Subclasses supply SendCommandWaitResponse, which
 * sends a line and collects output up to a prompt, and this class builds cfg commands on it to
 * write or erase configuration registers. Reading registers is not supported and always fails.
 */
using VeldaNix.LibCs;
using System;

namespace MultiConf.Classes
{
    public abstract class ReaderIwm2 : Reader
    {
        /// <summary>
        /// Milliseconds each command is given to reach its prompt.
        /// </summary>
        private const int timeOut = 150;

        /*
         * 
         * Low level functions
         * 
         */

        protected abstract string SendCommandWaitResponse(string command, string prompt, int timeout_ms);

        public ReaderIwm2()
        {
        }

        public override bool HasRegister1()
        {
            return true;
        }

        public override bool HasRegister2()
        {
            return false;
        }

        public override bool HasSamAv()
        {
            return false;
        }

        public override bool ReadRegister1(byte register, out byte[] value)
        {
            value = null;
            return false;
        }

        public override bool WriteRegister1(byte ident, byte[] value)
        {
            if (value.Length == 0)
            {
                return EraseRegister1(ident);
            }

            // The command is cfg, the hex register number, '=' and the hex value. Success needs a
            // line with OK, the "(secret)" token, or an echo of that register=value text.
            string command = "cfg" + BinConvert.ToHex(ident) + "=" + BinConvert.ToHex(value);
            string response = SendCommandWaitResponse(command, "> ", timeOut);

            if (response == null)
            {
                return false;
            }

            if (!ResponseIsOK(response) && !ResponseIs(response, BinConvert.ToHex(ident) + "=" + BinConvert.ToHex(value)))
            {
                return false;
            }

            return true;
        }

        public override bool EraseRegister1(byte ident)
        {
            // '!!' in place of a value asks for an erase; here an echo does not count, only OK or
            // the "(secret)" token.
            string command = "cfg" + BinConvert.ToHex(ident) + "=!!";
            string response = SendCommandWaitResponse(command, "> ", timeOut);

            if (response == null)
            {
                return false;
            }

            if (!ResponseIsOK(response))
            {
                return false;
            }

            return true;
        }

        private bool ResponseIs(string response, string token)
        {
            if (response == null)
            {
                return false;
            }

            // Each line is checked separately and case-insensitively for the token as a substring,
            // so OK inside a longer word also matches.
            string[] lines = response.Split('\n');
            foreach (string l in lines)
            {
                if (l.ToUpper().Contains(token.ToUpper()))
                {
                    return true;
                }
            }

            return false;
        }

        private bool ResponseIsOK(string response)
        {
            bool isOK = ResponseIs(response, "OK");
            if (!isOK)
            {
                isOK = ResponseIs(response, "(secret)");
            }
            return isOK;
        }
    }
}
