/*
 * Opens a cash drawer in one of two ways, chosen by CekmecePort. With the YZC setting an external
 * kasaac.exe is launched; with a COM port name a single byte is written to that serial port. The
 * static mySerialPort is shared between the serial path and cekmeceKapat, which is called after a
 * failure.
 */
using System;
using System.IO.Ports;
using static Lib.Enums;
using static Lib.Ayar;
using System.Diagnostics;

namespace Lib
{
    public class Cekmece
    {
        public static SerialPort mySerialPort;
        /// <summary>
        /// Returns true as soon as kasaac.exe is launched, without waiting for it; false when
        /// CekmecePort is not the YZC name or Ayar.PosYazici is empty.
        /// </summary>
        public static bool Ac(string path)
        {
            try
            {
                if (CekmecePort == CekmeceTipleri.YZC.ToString())
                {
                    if (Ayar.PosYazici != "")
                    {
                        Log.YazTxt("Cekmece : " + path);
                        Process.Start(path + "\\kasaac.exe");
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.YazTeraziTxt("cekmeceAc - " + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Writes the single byte 0x1B at 9600 baud, 8N1, and returns true once sent.
        /// </summary>
        public static bool Ac()
        {
            try
            {
                if (!CekmecePort.StartsWith("COM"))
                {
                    return false;
                }
                // Any port left from an earlier call is closed and disposed first so the same COM
                // port can be opened again.
                if (mySerialPort != null && mySerialPort.IsOpen)
                    mySerialPort.Close();
                if (mySerialPort != null)
                    mySerialPort.Dispose();
                mySerialPort = new SerialPort(CekmecePort);
                mySerialPort.BaudRate = 9600;
                mySerialPort.ReadBufferSize = 9600;
                mySerialPort.Parity = Parity.None;
                mySerialPort.StopBits = StopBits.One;
                mySerialPort.DataBits = 8;
                mySerialPort.Handshake = Handshake.None;
                if (!mySerialPort.IsOpen)
                {
                    mySerialPort.Open();
                    mySerialPort.Write(new byte[] { 0x1B }, 0, 1);
                    mySerialPort.Close();
                    mySerialPort.Dispose();
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.YazTeraziTxt("cekmeceAc - " + ex.Message);
                // If mySerialPort is still null, cekmeceKapat throws inside its own try and just
                // returns false.
                cekmeceKapat();
                return false;
            }

        }
        private static bool cekmeceKapat()
        {
            try
            {
                if (mySerialPort.IsOpen)
                {
                    mySerialPort.Close();
                    mySerialPort.Dispose();
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.YazTeraziTxt("cekmeceKapat - " + ex.Message);
                return false;
            }
        }
    }
}
