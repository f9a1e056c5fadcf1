/*
 * Builds request frames for a device link and checks the replies that come back. Each Create
 * method writes a frame into a byte buffer and reports its length through an out parameter. Each
 * Handle method validates a received frame and returns 0 on success or a negative code that names
 * the first field that failed. Where a reply is handled, its type byte is the request type plus
 * one, for example 0x20 and 0x21 or 0x7A and 0x7B. Most Create methods write into the buffer the
 * caller passes, while the two key methods allocate their own buffer and hand it back through ref.
 */
using System;
using System.Text;
using System.IO;

namespace MiveDor.Synchronisation.Base
{
    class Messages
    {
        /// <summary>
        /// Every frame starts with STX and ends with ETX. Bytes 1 and 2 carry the total frame
        /// length big-endian, counting both markers, and byte 3 carries the message type.
        /// </summary>
        private const byte STX = 0x02;
        private const byte ETX = 0x03;
        private const byte TYPE_KEYSIZEUPLOADREQUEST = 0x76;
        private const byte TYPE_KEYSIZEUPLOADREPLY = 0x77;
        private const byte TYPE_KEYUPLOADREQUEST = 0x78;
        private const byte TYPE_KEYUPLOADREPLY = 0x79;

        /// <summary>
        /// Fixed six-byte request whose payload byte is zero; the caller's buffer must hold at
        /// least six bytes.
        /// </summary>
        public void CreateCopyCmdMessage(ref byte[] message, out int length)
        {
            length = 6;
            message[0] = STX;
            message[1] = (byte)(length >> 8 & 0xff);
            message[2] = (byte)(length & 0xff);
            message[3] = 0x20;
            message[4] = 0;
            message[5] = ETX;
        }
        /// <summary>
        /// Checks the reply field by field and returns a negative code for the first mismatch, from
        /// -1 for a wrong size to -7 for a missing ETX. A nonzero status byte is returned as is (1
        /// to 255), so a positive result is a status from the other side rather than a framing
        /// error, and in that case ETX is not checked.
        /// </summary>
        public int HandleCopyCmdAckMessage(byte[] data, int size)
        {
            if( size != 6 )
                return -1;
            if( data[0] != STX )
                return -2;
            if( data[1] != 0 )
                return -3;
            if( data[2] != 6 )
                return -4;
            if (data[3] != 0x21)
                return -5;
            if (data[4] != 0)
                return data[4];
            if( data[5] != ETX )
                return -7;
            return 0;
        }

        public void CreateProcessRequestMessage(ref byte[] message, out int length)
        {
            length = 6;
            message[0] = STX;
            message[1] = (byte)(length >> 8 & 0xff);
            message[2] = (byte)(length & 0xff);
            message[3] = 0x30;
            message[4] = 0;
            message[5] = ETX;
        }
        /// <summary>
        /// Same checks and status passthrough as the copy command ack, but for reply type 0x31.
        /// </summary>
        public int HandleProcessRequestAckMessage(byte[] data, int size)
        {
            if (size != 6)
                return -1;
            if (data[0] != STX)
                return -2;
            if (data[1] != 0)
                return -3;
            if (data[2] != 6)
                return -4;
            if (data[3] != 0x31)
                return -5;
            if (data[4] != 0)
                return data[4];
            if (data[5] != ETX)
                return -7;
            return 0;
        }
        /// <summary>
        /// The frame is filename.Length + 5 bytes long: STX, two length bytes, type 0x10, one byte
        /// per character, then ETX; for example, "a.txt" gives the 10 bytes 02 00 0A 10 61 2E 74 78
        /// 74 03.
        /// </summary>
        public void CreateFileNameAckMessage(string filename, ref byte[] message, out int length)
        {
            char[] chararray = new char[filename.Length];
            length = filename.Length + 5;
            chararray = filename.ToCharArray();
            message[0] = STX;
            message[1] = (byte)(length >> 8 & 0xff);
            message[2] = (byte)(length & 0xff);
            message[3] = 0x10;
            int t = 0;
            for (; t < filename.Length; t++)
            {
                // Casting a char to byte keeps only its low eight bits, so characters above U+00FF
                // are altered; the buffer must hold filename.Length + 5 bytes or indexing throws.
                message[4 + t] = (byte)chararray[t];
            }
            message[4 + t] = ETX;
        }
        /// <summary>
        /// Unlike the copy command ack, any nonzero status byte gives -6 here, as it does in most
        /// of the handlers that follow.
        /// </summary>
        public int HandleFileNameAckMessage(byte[] data, int size)
        {
            if (size != 6)
                return -1;
            if (data[0] != STX)
                return -2;
            if (data[1] != 0)
                return -3;
            if (data[2] != 6)
                return -4;
            if (data[3] != 0x11)
                return -5;
            if (data[4] != 0)
                return -6;
            if (data[5] != ETX)
                return -7;
            return 0;
        }
        /// <summary>
        /// Same layout as the file name message, with type 0x18.
        /// </summary>
        public void CreateSourceFileMessage(string filename, ref byte[] message, out int length)
        {
            char[] chararray = new char[filename.Length];
            length = filename.Length + 5;
            chararray = filename.ToCharArray();
            message[0] = STX;
            message[1] = (byte)(length >> 8 & 0xff);
            message[2] = (byte)(length & 0xff);
            message[3] = 0x18;
            int t = 0;
            for (; t < filename.Length; t++)
            {
                message[4 + t] = (byte)chararray[t];
            }
            message[4 + t] = ETX;
        }
        public int HandleSourceFileAckMessage(byte[] data, int size)
        {
            if (size != 6)
                return -1;
            if (data[0] != STX)
                return -2;
            if (data[1] != 0)
                return -3;
            if (data[2] != 6)
                return -4;
            if (data[3] != 0x19)
                return -5;
            if (data[4] != 0)
                return -6;
            if (data[5] != ETX)
                return -7;
            return 0;
        }

        /// <summary>
        /// Same filename layout with type 0x32; HandleProcessStopAckMessage checks its reply, type
        /// 0x33.
        /// </summary>
        public void CreateProcessStopMessage(string filename, ref byte[] message, out int length)
        {
            char[] chararray = new char[filename.Length];
            length = filename.Length + 5;
            chararray = filename.ToCharArray();
            message[0] = STX;
            message[1] = (byte)(length >> 8 & 0xff);
            message[2] = (byte)(length & 0xff);
            message[3] = 0x32;
            int t = 0;
            for (; t < filename.Length; t++)
            {
                message[4 + t] = (byte)chararray[t];
            }
            message[4 + t] = ETX;
        }
        public int HandleProcessStopAckMessage(byte[] data, int size)
        {
            if (size != 6)
                return -1;
            if (data[0] != STX)
                return -2;
            if (data[1] != 0)
                return -3;
            if (data[2] != 6)
                return -4;
            if (data[3] != 0x33)
                return -5;
            if (data[4] != 0)
                return -6;
            if (data[5] != ETX)
                return -7;
            return 0;
        }
        /// <summary>
        /// Same filename layout with type 0x16, acknowledged with type 0x17.
        /// </summary>
        public void CreateTargetFileMessage(string filename, ref byte[] message, out int length)
        {
            char[] chararray = new char[filename.Length];
            length = filename.Length + 5;
            chararray = filename.ToCharArray();
            message[0] = STX;
            message[1] = (byte)(length >> 8 & 0xff);
            message[2] = (byte)(length & 0xff);
            message[3] = 0x16;
            int t = 0;
            for (; t < filename.Length; t++)
            {
                message[4 + t] = (byte)chararray[t];
            }
            message[4 + t] = ETX;
        }
        public int HandleTargetFileAckMessage(byte[] data, int size)
        {
            if (size != 6)
                return -1;
            if (data[0] != STX)   
                return -2;
            if (data[1] != 0)
                return -3;
            if (data[2] != 6)
                return -4;
            if (data[3] != 0x17)
                return -5;
            if (data[4] != 0)
                return -6;
            if (data[5] != ETX)
                return -7;
            return 0;
        }
        /// <summary>
        /// Thirteen bytes: the header, the file size as eight bytes least significant first, then
        /// ETX; for example, a 1000-byte file gives E8 03 00 00 00 00 00 00. The file must exist,
        /// since FileInfo.Length throws FileNotFoundException otherwise.
        /// </summary>
        public void CreateFileSizeMessage(string filename, ref byte[] message, out int length, out long filesize)
        {
            FileInfo fi = new FileInfo(filename);

            length = 13;
            message[0] = STX;
            message[1] = (byte)(length >> 8 & 0xff);
            message[2] = (byte)(length & 0xff);
            message[3] = 0x12;
            filesize = fi.Length;
            int t = 0;
            for (; t < 8; t++)
            {
                message[4 + t] = (byte)(filesize & 0xff);
                // Dividing by 256 brings the next byte down into the low eight bits; this consumes
                // the out value, so it is reloaded from fi.Length below for the caller.
                filesize = filesize / 256;
            }
            filesize = fi.Length;
            message[4 + t] = ETX;

        }
        public void CreateFileUploadMessage(ref byte[] message, out int length)
        {
            length = 6;
            message[0] = STX;
            message[1] = (byte)(length >> 8 & 0xff);
            message[2] = (byte)(length & 0xff);
            message[3] = 0x08;
            message[4] = 0;
            message[5] = ETX;
        }
        public int HandleFileUploadAckMessage(byte[] data, int size)
        {
            if (size != 6)
                return -1;
            if (data[0] != STX)
                return -2;
            if (data[1] != 0)
                return -3;
            if (data[2] != 6)
                return -4;
            if (data[3] != 0x09)
                return -5;
            if (data[4] != 0)
                return -6;
            if (data[5] != ETX)
                return -7;
            return 0;
        }

        public void CreateFileCopyMessage(ref byte[] message, out int length)
        {
            length = 6;
            message[0] = STX;
            message[1] = (byte)(length >> 8 & 0xff);
            message[2] = (byte)(length & 0xff);
            message[3] = 0x06;
            message[4] = 0;
            message[5] = ETX;
        }
        public int HandleFileCopyAckMessage(byte[] data, int size)
        {
            if (size != 6)
                return -1;
            if (data[0] != STX)
                return -2;
            if (data[1] != 0)
                return -3;
            if (data[2] != 6)
                return -4;
            if (data[3] != 0x07)
                return -5;
            if (data[4] != 0)
                return -6;
            if (data[5] != ETX)
                return -7;
            return 0;
        }

        /// <summary>
        /// Acknowledges the file size message (type 0x12) with type 0x13.
        /// </summary>
        public int HandleFileSizeAckMessage(byte[] data, int size)
        {
            if (size != 6)
                return -1;
            if (data[0] != STX)
                return -2;
            if (data[1] != 0)
                return -3;
            if (data[2] != 6)
                return -4;
            if (data[3] != 0x13)
                return -5;
            if (data[4] != 0)
                return -6;
            if (data[5] != ETX)
                return -7;
            return 0;
        }

        public void CreateDownloadFileMessage(ref byte[] message, out int length)
        {
            length = 6;
            message[0] = STX;
            message[1] = (byte)(length >> 8 & 0xff);
            message[2] = (byte)(length & 0xff);
            message[3] = 0x40;
            message[4] = 0;
            message[5] = ETX;
        }
        public int  HandleDownloadFileAckMessage(byte[] data,int size)
        {
            if (size != 6)
                return -1;
            if (data[0] != STX)
                return -2;
            if (data[1] != 0)
                return -3;
            if (data[2] != 6)
                return -4;
            if (data[3] != 0x41)
                return -5;
            if (data[4] != 0)
                return -6;
            if (data[5] != ETX)
                return -7;
            return 0;
        }

        public void CreateDownloadFileNameMessage(string filename, ref byte[] message, out int length)
        {
            char[] chararray = new char[filename.Length];
            length = filename.Length + 5;
            chararray = filename.ToCharArray();
            message[0] = STX;
            message[1] = (byte)(length >> 8 & 0xff);
            message[2] = (byte)(length & 0xff);
            message[3] = 0x42;
            int t = 0;
            for (; t < filename.Length; t++)
            {
                message[4 + t] = (byte)chararray[t];
            }
            message[4 + t] = ETX;
        }
        /// <summary>
        /// Success here needs a status byte of 1, not 0; a status of 0 returns -6.
        /// </summary>
        public int HandleDownloadFileNameReplyMessage(byte[] data, int size)
        {
            if (size != 6)
                return -1;
            if (data[0] != STX)
                return -2;
            if (data[1] != 0)
                return -3;
            if (data[2] != 6)
                return -4;
            if (data[3] != 0x43)
                return -5;
            if (data[4] != 1)
                return -6;
            if (data[5] != ETX)
                return -7;
            return 0;
        }
        /// <summary>
        /// Always returns 0, so the return value tells the caller nothing.
        /// </summary>
        public int CreateDownloadFileSizeRequestMessage(ref byte[] message, out int length)
        {
            length = 6;
            message[0] = STX;
            message[1] = (byte)(length >> 8 & 0xff);
            message[2] = (byte)(length & 0xff);
            message[3] = 0x44;
            message[4] = 0;
            message[5] = ETX;

            return 0;
        }

        /// <summary>
        /// Ten-byte reply whose bytes 4 to 7 hold the remote file length big-endian; for example,
        /// 00 01 86 A0 gives 100000.
        /// </summary>
        public int HandleDownloadFileSizeReplyMessage(byte[] data,int size, out int filelength)
        {
            filelength = 0;
            if (size != 10)
                return -1;
            if (data[0] != STX)
                return -2;
            if (data[1] != 0)
                return -3;
            if (data[2] != 10)
                return -4;
            if (data[3] != 0x45)
                return -5;

            // filelength is written before the status and ETX checks, so it holds the parsed value
            // even when -6 or -7 is returned; a first byte of 0x80 or more wraps to a negative
            // int.
            filelength = 0;
            filelength = filelength + data[4];
            filelength = filelength << 8;
            filelength = filelength + data[5];
            filelength = filelength << 8;
            filelength = filelength + data[6];
            filelength = filelength << 8;
            filelength = filelength + data[7];

            if (data[8] != 0)
                return -6;
            if (data[9] != ETX)
                return -7;
            return 0;
        }

        public void CreateDownloadStartTransferMessage(ref byte[] message, out int length)
        {
            length = 6;
            message[0] = STX;
            message[1] = (byte)(length >> 8 & 0xff);
            message[2] = (byte)(length & 0xff);
            message[3] = 0x46;
            message[4] = 0;
            message[5] = ETX;
        }
        
        public void CreateRunCmdRequestMessage(ref byte[] message, out int length)
        {
            length = 6;

            message[0] = STX;
            message[1] = (byte)(length >> 8 & 0xff);
            message[2] = (byte)(length & 0xff);
            message[3] = 0x50;
            message[4] = 0;
            message[5] = ETX;
        }
        /// <summary>
        /// Like the copy command ack, this returns a nonzero status byte as is instead of -6.
        /// </summary>
        public int HandleRunCmdRequestAckMessage(byte[] data, int size)
        {
            if (size != 6)
                return -1;
            if (data[0] != STX)
                return -2;
            if (data[1] != 0)
                return -3;
            if (data[2] != 6)
                return -4;
            if (data[3] != 0x51)
                return -5;
            if (data[4] != 0)
                return data[4];
            if (data[5] != ETX)
                return -7;
            return 0;
        }
        /// <summary>
        /// The process name is framed like a file name with type 0x52, and each char is cut to its
        /// low byte.
        /// </summary>
        public void CreateRunCmdMessage(string procesname, ref byte[] message, out int length)
        {
            char[] chararray = new char[procesname.Length];
            length = procesname.Length + 5;
            chararray = procesname.ToCharArray();
            message[0] = STX;
            message[1] = (byte)(length >> 8 & 0xff);
            message[2] = (byte)(length & 0xff);
            message[3] = 0x52;
            int t = 0;
            for (; t < procesname.Length; t++)
            {
                message[4 + t] = (byte)procesname[t];
            }
            message[4 + t] = ETX;
        }
        /// <summary>
        /// Any nonzero status gives -6, so the final return of data[4] always yields 0.
        /// </summary>
        public int HandleRunCmdAckMessage(byte[] data, int size)
        {
            if (size != 6)
                return -1;
            if (data[0] != STX)
                return -2;
            if (data[1] != 0)
                return -3;
            if (data[2] != 6)
                return -4;
            if (data[3] != 0x53)
                return -5;
            if (data[4] != 0)
                return -6;
            if (data[5] != ETX)
                return -7;
            return data[4];
        }

        /// <summary>
        /// The time is packed as the decimal HHMMSS and the date as DDMMYY, with the year taken
        /// minus 2000, and each is sent as four bytes big-endian; for example, 14:05:09 gives
        /// 140509 = 0x000224DD, sent as 00 02 24 DD.
        /// </summary>
        public void CreateSetTimeDateMessage(DateTime datetime, ref byte[] message, out int length)
        {
            int timevalue, dayvalue;
            timevalue = datetime.Hour;
            timevalue = timevalue * 100;
            timevalue = timevalue + datetime.Minute;
            timevalue = timevalue * 100;
            timevalue = timevalue + datetime.Second;

            dayvalue = datetime.Day;
            dayvalue = dayvalue * 100;
            dayvalue = dayvalue + datetime.Month;
            dayvalue = dayvalue * 100;
            // A year before 2000 makes the year part negative; for example, 1999 subtracts one
            // from the DDMM00 value.
            dayvalue = dayvalue + datetime.Year - 2000;

            length = 13;
            message[0] = STX;
            message[1] = (byte)(length >> 8 & 0xff);
            message[2] = (byte)(length & 0xff);
            message[3] = 0x7A;

            message[4] = (byte)(timevalue >> 24 & 0xff);
            message[5] = (byte)(timevalue >> 16 & 0xff);
            message[6] = (byte)(timevalue >> 8 & 0xff);
            message[7] = (byte)(timevalue & 0xff);
            message[8] = (byte)(dayvalue >> 24 & 0xff);
            message[9] = (byte)(dayvalue >> 16 & 0xff);
            message[10] = (byte)(dayvalue >> 8 & 0xff);
            message[11] = (byte)(dayvalue & 0xff);

            message[12] = ETX;
        }
        /// <summary>
        /// Acknowledges the time message (type 0x7A) with type 0x7B; as in HandleRunCmdAckMessage,
        /// success returns 0.
        /// </summary>
        public int HandleTimeAckMessage(byte[] data, int size)
        {
            if (size != 6)
                return -1;
            if (data[0] != STX)
                return -2;
            if (data[1] != 0)
                return -3;
            if (data[2] != 6)
                return -4;
            if (data[3] != 0x7B)
                return -5;
            if (data[4] != 0)
                return -6;
            if (data[5] != ETX)
                return -7;
            return data[4];
        }

        /// <summary>
        /// Key upload message
        /// </summary>
        /// <param name="keysize"></param>
        /// <param name="message"></param>
        /// <param name="length"></param>
        public void CreateKeySizeUploadMessage(int keysize, ref byte[] message, out int length)
        {
            // Allocates its own seven-byte array, replacing whatever buffer the caller passed
            // through ref. Bytes 4 and 5 hold keysize + 5 big-endian, which is the frame length
            // CreateKeyUploadMessage produces for a key of that size; for example, a 256-byte key
            // gives 261, sent as 01 05.
            length = 7;
            message = new byte[7];
            message[0] = STX;
            message[1] = (byte)(length >> 8 & 0xff);
            message[2] = (byte)(length & 0xff);
            message[3] = TYPE_KEYSIZEUPLOADREQUEST;
            message[4] = (byte)((keysize+5) >> 8 & 0xff);
            message[5] = (byte)((keysize+5) & 0xff);
            message[6] = ETX;
        }
        /// <summary>
        /// Fixed six-byte reply of type TYPE_KEYSIZEUPLOADREPLY; a nonzero status gives -6.
        /// </summary>
        public int HandleKeySizeUploadReply(byte[] data, int size)
        {
            if (size != 6)
                return -1;
            if (data[0] != STX)
                return -2;
            if (data[1] != 0)
                return -3;
            if (data[2] != 6)
                return -4;
            if (data[3] != TYPE_KEYSIZEUPLOADREPLY)
                return -5;
            if (data[4] != 0)
                return -6;
            if (data[5] != ETX)
                return -7;
            return 0;
        }
        /// <summary>
        /// Allocates a buffer of exactly keyArray.Length + 5 bytes and copies the key bytes
        /// unchanged between the header and ETX.
        /// </summary>
        public void CreateKeyUploadMessage(byte[] keyArray, ref byte[] message, out int length)
        {
            length = keyArray.Length + 5;
            message = new byte[length];
            message[0] = STX;
            message[1] = (byte)(length >> 8 & 0xff);
            message[2] = (byte)(length & 0xff);
            message[3] = TYPE_KEYUPLOADREQUEST;
            int t = 0;
            for ( ; t < keyArray.Length; t++)
            {
                message[4 + t] = keyArray[t];
            }
            message[4 + t] = ETX;
        }
        /// <summary>
        /// Accepts a reply of any length from six bytes up. It checks STX, the TYPE_KEYUPLOADREPLY
        /// type and ETX in the last byte, but not the two length bytes.
        /// </summary>
        public int HandleKeyReplyMessage(ref string reply, ref int replyCode, byte[] data, int size)
        {
            byte[] replyBytes;
            int t;

            if (size < 6)
                return -1;
            if (data[0] != STX)
                return -2;
            if (data[3] != TYPE_KEYUPLOADREPLY)
                return -5;
            if (data[size - 1] != ETX)
                return -7;
            // Byte 4 is a status code handed back through replyCode; the method still returns 0
            // when that code is nonzero, so callers must inspect it.
            replyCode = data[4];
            // The reply text is bytes 5 to size - 2; for example, size 9 gives the three bytes at
            // 5, 6 and 7, and size 6 gives an empty string.
            replyBytes = new byte[size - 6];
            for (t = 0; t < (size-6); t++)
            {
                replyBytes[t] = data[5 + t];
                reply = reply + data[5 + t].ToString();
            }
            // reply ends up as the ASCII decoding of the reply bytes, with any byte above 0x7F
            // decoded as '?'.
            reply = Encoding.ASCII.GetString(replyBytes);
            return 0;
        }
    }
}
