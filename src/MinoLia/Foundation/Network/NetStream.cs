/*
 * Network stream over a socket it owns, with static helpers that open a TcpClient and find this
 * machine's IPv4 address. WriteUTF8Text sends text as a two-byte length prefix followed by the
 * UTF-8 bytes.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace MinoLia.Foundation.Network
{
    /// <summary>
    /// サーバとの通信ストリームの基底クラス
    /// </summary>
    public class NetStream : NetworkStream
    {
        /// <summary>
        /// Passing true makes the stream own the socket, so closing the stream also closes the
        /// socket.
        /// </summary>
        public NetStream(Socket socket) : base(socket, true) { }

        /// <summary>
        /// サーバに接続する
        /// </summary>
        public static TcpClient GetTcpClient(string ipAddress, int port)
        {
            return new TcpClient(ipAddress, port);
        }

        /// <summary>
        /// このマシンのIPv4アドレスを返す
        /// </summary>
        public static string GetLocalHostIPv4Address()
        {
            // First throws if the host has no IPv4 address.
            return Dns.GetHostAddresses(Dns.GetHostName()).First(a => a.AddressFamily == AddressFamily.InterNetwork).ToString();
        }

        /// <summary>
        /// 長さ（2バイト）に続けてUTF8の文字列を書く
        /// </summary>
        public void WriteUTF8Text(string sText)
        {
            byte[] data = Encoding.UTF8.GetBytes(sText);
            // The length prefix is written low byte first; for example, 300 bytes writes 44 and
            // then 1.
            Write(new byte[] { (byte)(data.Length % 256), (byte)(data.Length / 256) }, 0, 2);
            Write(data, 0, data.Length);
        }
    }
}
