/*
 * Wraps a lower-level byte transport in a framed request/response protocol. Send builds a frame
 * from these parts: start byte, two-byte size, function code, response type, information size,
 * six-byte MAC, total and current block numbers, payload, four-byte CRC and end byte. Recieve
 * checks each of those fields in a reply and returns only the payload. Exchange pairs Send with
 * Recieve and resends on end-byte, CRC or empty-reply errors. Connect must run first, since it
 * stores the service type that picks the function code. Over UDP, receive errors are not thrown
 * and the next datagram is read instead.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace SerialServerManager
{
	public class MessageProtocolHelper : IFramedCommunicationManager
	{
		/// <summary>
		/// An empty MacAddress is replaced by this value before sending, and while it is set,
		/// Recieve skips the MAC comparison.
		/// </summary>
		const string SEARCH_UDP_MAC_ADDRESS = "FFFFFFFFFFFF";

		/// <summary>
		/// One CRC engine serves both Send and Recieve; the constructor initialises it before any
		/// frame can be built.
		/// </summary>
		SerialServerManager.Messages.SsmCRC _crc = new Messages.SsmCRC();

		ICommunicationLowestLevel _CommunicationManagerLowerLevel;

		/// <summary>
		/// Function code of the last frame sent; Recieve rejects a reply whose response-type byte
		/// differs from it.
		/// </summary>
		byte _requestFunctionCode;

		ServiceType _serviceType;

		static readonly byte MESSAGE_START_BYTE = 0xFF;
		static readonly byte MESSAGE_END_BYTE = 0x55;

		static readonly int MESSAGE_END_BYTE_LENGTH = 1;
		static readonly int MESSAGE_CRC_LENGTH = 4;

		static readonly int MESSAGE_FRAME_SIZE_OFFSET = 1;
		static readonly int MESSAGE_FRAME_SIZE_LENGTH = 2;

		static readonly int MESSAGE_END_BYTE_OFFSET_FROM_END = MESSAGE_END_BYTE_LENGTH;				// 1
		static readonly int MESSAGE_CRC_OFFSET_FROM_END = MESSAGE_END_BYTE_LENGTH + MESSAGE_CRC_LENGTH;	// 1 + 4 = 5

		/// <summary>
		/// Each offset follows from the previous one, giving: size at 1-2, type at 3, response type
		/// at 4, information size at 5, MAC at 6-11, block count at 12-13, current block at 14-15,
		/// payload from 16.
		/// </summary>
		static readonly int MESSAGE_TYPE_OFFSET = MESSAGE_FRAME_SIZE_OFFSET + MESSAGE_FRAME_SIZE_LENGTH;
		static readonly int MESSAGE_TYPE_LENGTH = 1;

		static readonly int MESSAGE_RESPONSE_TYPE_OFFSET = MESSAGE_TYPE_OFFSET + MESSAGE_TYPE_LENGTH;
		static readonly int MESSAGE_RESPONSE_TYPE_LENGTH = 1;

		static readonly int MESSAGE_PACKET_INFORMATION_SIZE_OFFSET = MESSAGE_RESPONSE_TYPE_OFFSET + MESSAGE_RESPONSE_TYPE_LENGTH;
		static readonly int MESSAGE_PACKET_INFORMATION_SIZE_LENGTH = 1;

		static readonly int MESSAGE_MAC_OFFSET = MESSAGE_PACKET_INFORMATION_SIZE_OFFSET + MESSAGE_PACKET_INFORMATION_SIZE_LENGTH;
		static readonly int MESSAGE_MAC_LENGTH = 6;

		static readonly int MESSAGE_BLOCKS_NUMBER_OFFSET = MESSAGE_MAC_OFFSET + MESSAGE_MAC_LENGTH;
		static readonly int MESSAGE_BLOCKS_NUMBER_LENGTH = 2;

		static readonly int MESSAGE_CURRENT_BLOCK_NUMBER_OFFSET = MESSAGE_BLOCKS_NUMBER_OFFSET + MESSAGE_BLOCKS_NUMBER_LENGTH;
		static readonly int MESSAGE_CURRENT_BLOCK_NUMBER_LENGTH = 2;

		static readonly int MESSAGE_COMMAND_RESPONSE_STRING_OFFSET = MESSAGE_CURRENT_BLOCK_NUMBER_OFFSET + MESSAGE_CURRENT_BLOCK_NUMBER_LENGTH;
		
		/// <summary>
		/// The 16 header bytes plus 4 CRC bytes and the end byte give 21, the length of a frame
		/// with an empty payload.
		/// </summary>
		static readonly int MESSAGE_PROTOCOL_BYTES_LENGTH = MESSAGE_COMMAND_RESPONSE_STRING_OFFSET + MESSAGE_CRC_OFFSET_FROM_END;

		/// <summary>
		/// 16 - 6 = 10, the count of bytes from the MAC through the block numbers, written into
		/// every sent frame.
		/// </summary>
		static readonly byte MESSAGE_PACKET_INFORMATION_SIZE = (byte)(MESSAGE_COMMAND_RESPONSE_STRING_OFFSET - MESSAGE_MAC_OFFSET);

		/// <summary>
		/// Indexed by the integer value of the service type, so the order of entries must follow
		/// that enum.
		/// </summary>
		static readonly byte[] MESSAGE_TYPES = new byte[] 
		{
			Messages.Common.FUNC_CODE_SEARCH,
			0xAB,
			0xAA,
			0xAD,
			0xA1,
			0xA2,
		};

		static readonly byte MESSAGE_TYPE_ACK = 0xBA;
		static readonly byte MESSAGE_TYPE_NACK = 0xBB;

		public MessageProtocolHelper(ICommunicationLowestLevel comunicationLowerLevel)
		{
			_CommunicationManagerLowerLevel = comunicationLowerLevel;

			// The handler lets the lower layer learn the full frame length from the size field as
			// soon as the first bytes arrive.
			_CommunicationManagerLowerLevel.FirstDataRecieved += new FirstDataRecieved(this.FirstDataRecieved);
			_crc.CRCInit();
		}

		#region IFramedCommunicationManager Members

		public string MacAddress
		{
			get { return _CommunicationManagerLowerLevel.MacAddress; }
			set { _CommunicationManagerLowerLevel.MacAddress = value; }
		}

		public Stream Exchange(
			UInt16 inBlocksTotalNamber,
			UInt16 inCurrentBlockNumber,
			Stream data,
			int timeout,
			out UInt16 outBlocksTotalNamber,
			out UInt16 outCurrentBlockNumber)
		{
            Stream response = null;
			outBlocksTotalNamber = 0;
			outCurrentBlockNumber = 0;

			// Remembered so each retry rewinds the payload before sending it again.
			long dataPositionStart = data.Position;

			int retryCount = 3;
			int retryNumber;

			for (retryNumber = 0 ; retryNumber < retryCount ; ++retryNumber)
			{
				Send(inBlocksTotalNamber, inCurrentBlockNumber, data);

				try
				{
					response = Recieve(timeout, out outBlocksTotalNamber, out outCurrentBlockNumber);
				}
				catch (MessageProtocolHelperException mphe)
				{
					// Only an invalid end byte, an invalid CRC and an empty reply are retried, and
					// the frame is sent again each time. On the last attempt the exception is
					// rethrown, so at most three sends happen.
					if ((mphe.ErrorCode == MessageProtocolHelperException.RETURN_CODE_RECIEVE_INVALID_END_BYTE
						|| mphe.ErrorCode == MessageProtocolHelperException.RETURN_CODE_RECIEVE_INVALID_CRC
						|| mphe.ErrorCode == MessageProtocolHelperException.RETURN_CODE_ZERO_LENGTH)
						&& retryNumber != (retryCount - 1))
					{
						data.Position = dataPositionStart;
						continue;
					}
					else
						throw;
				}

				break;
			}

			if (retryNumber == retryCount)
				throw new MessageProtocolHelperException(MessageProtocolHelperException.RETURN_CODE_UNEXPECTED);
			
			return response;
		}

		public void Send(
			UInt16 inBlocksTotalNumber,
			UInt16 inCurrentBlockNumber,
            Stream data)
		{
			// The whole stream is framed from its start, whatever its position on entry.
			data.Position = 0;

			byte[] buff = new byte[data.Length + MESSAGE_PROTOCOL_BYTES_LENGTH];

			// The code is also stored for Recieve to match; until Connect runs, the service type
			// holds its default value and entry 0 is used.
			byte functionCode = _requestFunctionCode = MESSAGE_TYPES[(int)_serviceType];

			buff[0] = MESSAGE_START_BYTE;
			
			if (_CommunicationManagerLowerLevel.MacAddress == "")
			{
				_CommunicationManagerLowerLevel.MacAddress = SEARCH_UDP_MAC_ADDRESS;
			}

			// The size counts bytes from the type byte through the payload, leaving out CRC and
			// end byte: a 4-byte payload gives 4 + 16 - 3 = 17 in a 25-byte frame.
			UInt16 frameSize = (UInt16)(data.Length + MESSAGE_COMMAND_RESPONSE_STRING_OFFSET - MESSAGE_TYPE_OFFSET);
			Common.ConvertToBytes(frameSize).CopyTo(buff, MESSAGE_FRAME_SIZE_OFFSET);

			buff[MESSAGE_TYPE_OFFSET] = functionCode;
			buff[MESSAGE_RESPONSE_TYPE_OFFSET] = 0;
			buff[MESSAGE_PACKET_INFORMATION_SIZE_OFFSET] = MESSAGE_PACKET_INFORMATION_SIZE;

			Common.StrHexToBytes(_CommunicationManagerLowerLevel.MacAddress).
				CopyTo(buff, MESSAGE_MAC_OFFSET);

			Common.ConvertToBytes(inBlocksTotalNumber).
				CopyTo(buff, MESSAGE_BLOCKS_NUMBER_OFFSET);

			Common.ConvertToBytes(inCurrentBlockNumber).
				CopyTo(buff, MESSAGE_CURRENT_BLOCK_NUMBER_OFFSET);

			// Copies the whole payload into the frame starting at offset 16.
			data.Read(buff, MESSAGE_COMMAND_RESPONSE_STRING_OFFSET, buff.Length - MESSAGE_PROTOCOL_BYTES_LENGTH);

			// The CRC covers the span the size field counts: for a 4-byte payload, 17 bytes from
			// offset 3, ending just before the CRC at offset 20.
			byte[] crc = CalcCRC(buff, MESSAGE_TYPE_OFFSET, buff.Length - MESSAGE_TYPE_OFFSET - MESSAGE_CRC_OFFSET_FROM_END);
			crc.CopyTo(buff, buff.Length - MESSAGE_CRC_OFFSET_FROM_END);

			buff[buff.Length - 1] = MESSAGE_END_BYTE;

			Trace.WriteLine("\r\nStart Buffer to send:");
			Trace.Write(Common.BytesToTraceString(buff));
			Trace.WriteLine("End Buffer to send.\r\n");

            _CommunicationManagerLowerLevel.Send(new MemoryStream(buff, 0, buff.Length, false));
		}

		public Stream Recieve(
			int timeout,
			out UInt16 outBlocksTotalNumber,
			out UInt16 outCurrentBlockNumber)
		{
			UInt16 frameSize;
			byte [] crc;
			Stream data;
            byte[] buff;
			Stream res;

			while (true)
			{
				data = _CommunicationManagerLowerLevel.Receive(timeout);

				// To avoid "continue" consideration of .Close ()
				try
				{
					// An empty read is an error that Exchange retries.
					if (data.Length == 0)
					{
						RaiseError(MessageProtocolHelperException.RETURN_CODE_ZERO_LENGTH);
						continue;
					}

					// Checks run in this order: start byte, minimum length, size field, end byte,
					// CRC, NACK, response type, MAC. The first failure raises its error.
					buff = new byte[data.Length];
					data.Read(buff, 0, buff.Length);

					Trace.WriteLine("\r\nStart Recieved buffer:");
					Trace.Write(Common.BytesToTraceString(buff));
					Trace.WriteLine("End Recieved buffer.\r\n");

					if (buff[0] != MESSAGE_START_BYTE)
					{
						Trace.WriteLine(MessageProtocolHelperException.ERROR_MESSAGES[MessageProtocolHelperException.RETURN_CODE_RECIEVE_INVALID_START_BYTE]);
						Trace.WriteLine(Common.BytesToStrHex(buff, 0, buff.Length, ", 0x"));
						RaiseError(MessageProtocolHelperException.RETURN_CODE_RECIEVE_INVALID_START_BYTE);
						continue;
					}

					// A frame shorter than its header and trailer has no size or fields to read.
					if (buff.Length < MESSAGE_PROTOCOL_BYTES_LENGTH)
					{
						RaiseError(MessageProtocolHelperException.RETURN_CODE_RECIEVE_INVALID_FRAME_SIZE);
						continue;
					}

					frameSize = (UInt16)Common.ConvertFromBytes(buff, MESSAGE_FRAME_SIZE_OFFSET, MESSAGE_FRAME_SIZE_LENGTH);
					// The size field must equal the bytes between the type byte and the CRC; a
					// 25-byte frame must carry 17.
					if (frameSize != (buff.Length - MESSAGE_CRC_OFFSET_FROM_END - MESSAGE_TYPE_OFFSET))
					{
						RaiseError(MessageProtocolHelperException.RETURN_CODE_RECIEVE_INVALID_FRAME_SIZE);
						continue;
					}

					if (buff[buff.Length - MESSAGE_END_BYTE_OFFSET_FROM_END] != MESSAGE_END_BYTE)
					{
						Trace.WriteLine(MessageProtocolHelperException.ERROR_MESSAGES[MessageProtocolHelperException.RETURN_CODE_RECIEVE_INVALID_END_BYTE]);
						Trace.WriteLine(Common.BytesToTraceString(buff, 0, buff.Length));
						RaiseError(MessageProtocolHelperException.RETURN_CODE_RECIEVE_INVALID_END_BYTE);
						continue;
					}

					// Recomputed over the same span Send used and compared with the four stored
					// bytes before the end byte.
					crc = CalcCRC (buff, MESSAGE_TYPE_OFFSET, buff.Length - MESSAGE_CRC_OFFSET_FROM_END - MESSAGE_TYPE_OFFSET);
					if (!Common.ArraysEqual(crc, 0, buff, buff.Length - MESSAGE_CRC_OFFSET_FROM_END, MESSAGE_CRC_LENGTH))
					{
						Trace.WriteLine("Calculated CRC:");
						Trace.WriteLine(Common.BytesToStrHex(crc, 0, crc.Length, ", 0x"));
						Trace.WriteLine(string.Format(
							"Buffer, Index = {0}, count = {1}:",
							MESSAGE_TYPE_OFFSET,
							buff.Length - MESSAGE_CRC_OFFSET_FROM_END - MESSAGE_TYPE_OFFSET));
						Trace.WriteLine(Common.BytesToTraceString(
							buff,
							0,
							buff.Length));

						RaiseError(MessageProtocolHelperException.RETURN_CODE_RECIEVE_INVALID_CRC);
						continue;
					}

					// Only NACK is rejected here; a type byte that is neither ACK nor NACK passes
					// on to the response-type check.
					if (buff[MESSAGE_TYPE_OFFSET] != MESSAGE_TYPE_ACK)
					{
						if (buff[MESSAGE_TYPE_OFFSET] == MESSAGE_TYPE_NACK)
						{
							RaiseError(MessageProtocolHelperException.RETURN_CODE_RECIEVE_NACK);
							continue;
						}
					}

					if (buff[MESSAGE_RESPONSE_TYPE_OFFSET] != _requestFunctionCode)
					{
						RaiseError(MessageProtocolHelperException.RETURN_CODE_RECIEVE_INVALID_RESPONSE_TYPE);
						continue;
					}

					// While the all-F search address is in use, replies are accepted from any MAC.
					if (_CommunicationManagerLowerLevel.MacAddress != SEARCH_UDP_MAC_ADDRESS)
					{
						if (!Common.ArraysEqual(
							Common.StrHexToBytes(MacAddress),
							0,
							buff,
							MESSAGE_MAC_OFFSET,
							MESSAGE_MAC_LENGTH))
						{
							RaiseError(MessageProtocolHelperException.RETURN_CODE_RECIEVE_INVALID_MAC);
							continue;
						}
					}

					outBlocksTotalNumber = (UInt16)Common.ConvertFromBytes(buff, MESSAGE_BLOCKS_NUMBER_OFFSET, MESSAGE_BLOCKS_NUMBER_LENGTH);
					outCurrentBlockNumber = (UInt16)Common.ConvertFromBytes(buff, MESSAGE_CURRENT_BLOCK_NUMBER_OFFSET, MESSAGE_CURRENT_BLOCK_NUMBER_LENGTH);

					// The returned stream reads the payload straight from buff at offset 16. Its
					// length is the frame length minus 21, so a 21-byte frame yields an empty
					// stream.
					res = new MemoryStream(buff, MESSAGE_COMMAND_RESPONSE_STRING_OFFSET,
						buff.Length - MESSAGE_PROTOCOL_BYTES_LENGTH);
				}
				finally
				{
					// Runs on every exit from the try, including each continue and each error
					// thrown by RaiseError.
					data.Close();
				}
				break;
			}

			return res;
		}

		#endregion

		#region ICommunicationManager Members

		public void Connect(ServiceType serviceType)
		{
			_serviceType = serviceType;
			Trace.WriteLine("Connect: " + _CommunicationManagerLowerLevel.GetType().ToString());
			_CommunicationManagerLowerLevel.Connect(serviceType);
			Trace.WriteLine("Ok");
		}

		public void Disconnect()
		{
			_CommunicationManagerLowerLevel.Disconnect();
		}

		/// <summary>
		/// Unlike the block-numbered Exchange, this one makes a single attempt with no resend.
		/// </summary>
		public Stream Exchange(Stream data, int timeout)
		{
			Send(data);
			return Receive(timeout);
		}

		public void Send(Stream data)
		{
			// A plain send is framed as block 1 of 1 total.
			Send(1, 1, data);
		}

		public Stream Receive(int timeout)
		{
			UInt16 dummy1, dummy2;
			// The reply's block numbers are read but not returned.
			return Recieve(timeout, out dummy1, out dummy2);
		}

		public ConnectionType ConnectionType
		{
			get
			{
				// Any lower level that is neither the TCP nor the UDP manager is reported as
				// serial.
				if (_CommunicationManagerLowerLevel is TcpCommunicationManager)
					return ConnectionType.Tcp;

				if (_CommunicationManagerLowerLevel is UdpCommunicationManager)
					return ConnectionType.Udp;

				return ConnectionType.Serial;
			}
		}

		public string Id
		{
			get { return _CommunicationManagerLowerLevel.Id; }
		}

		#endregion

		#region inner helpers

		byte [] CalcCRC(byte[] data, int offset, int count)
		{
			byte[] buff = new byte[4];

			uint calcedSum = _crc.CRCFast(data, offset, count);

			// Most significant byte first: a sum of 0x12345678 gives 0x12, 0x34, 0x56, 0x78.
			buff[0] = (byte)(calcedSum >> 24);
			buff[1] = (byte)(calcedSum >> 16);
			buff[2] = (byte)(calcedSum >>  8);
			buff[3] = (byte) calcedSum;

			return buff;
		}

		void RaiseError(int errorCode)
		{
			// Over UDP nothing is thrown, so Recieve's loop moves straight on to the next
			// datagram.
			if (!(_CommunicationManagerLowerLevel is UdpCommunicationManager))
				throw new MessageProtocolHelperException(errorCode);
		}

		private void FirstDataRecieved(object sender, FirstDataRecievedEventArgs eventArgs)
        {
			UInt16 dataLength = (UInt16)eventArgs.FirstData.Length;
            // The start byte and the two size bytes, three in all, are needed before the length
            // can be known.
            if (dataLength < MESSAGE_TYPE_OFFSET)
            {
                Trace.WriteLine("FirstDataRecieved(): dataLength < MESSAGE_TYPE_OFFSET");
                return;
            }

            byte[] data = new byte[MESSAGE_TYPE_OFFSET];
            eventArgs.FirstData.Read(data, 0, data.Length);

            // Adds the CRC, end byte and the three bytes before the type byte to the size field: a
            // size of 17 asks for 17 + 5 + 3 = 25 bytes, the whole frame.
            eventArgs.BytesCountToRecieve = (UInt16)
                (Common.ConvertFromBytes(data, MESSAGE_FRAME_SIZE_OFFSET, MESSAGE_FRAME_SIZE_LENGTH) +
                 MESSAGE_CRC_OFFSET_FROM_END + MESSAGE_TYPE_OFFSET);

            // Set only after the length is filled in; the early return for short data leaves it
            // unchanged.
            eventArgs.FirstDataProcessed = true;
        }

        #endregion
	}
}
