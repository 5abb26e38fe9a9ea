using System;

namespace SerialServerManager.Messages{
	/// <summary>
	/// CRC-32 generator.
	/// </summary>
	internal class SsmCRC
	{
		public static readonly string CRC_NAME			= "CRC-32"; 	
		public static readonly uint POLYNOMIAL 			= 0x04c11db7;	// x32 + x26 + x23 + x22 + x16 + x12 + x11 + x10 + x8 + x7 + x5 + x4 + x2 + x + 1. This is the polynomial used by CRC32 in PKZip, WinZip and Ethernet. See: https://en.wikipedia.org/wiki/Cyclic_redundancy_check for more info. 
		public static readonly uint INITIAL_REMAINDER 	= 0xffffffff; 
		public static readonly uint FINAL_XOR_VALUE		= 0xffffffff; 
		public static readonly bool REFLECT_DATA		= true; 
		public static readonly bool REFLECT_REMAINDER	= true; 
		/// <summary>
		/// This is the expected checksum of the nine ASCII bytes "123456789" under these
		/// parameters.
		/// </summary>
		public static readonly uint CHECK_VALUE			= 0xcbf43926; 

		private int WIDTH;
		private uint TOPBIT; 
		private uint[] crcTable = new uint[256];

		#region CRC_INIT
		/** 
		*   @brief  Initialize the CRC lookup table.
	    *   Reference: http://www.barrgroup.com/Embedded-Systems/How-To/CRC-Calculation-C-Code
		*/
		public void CRCInit()
		{
			uint polynomial = POLYNOMIAL;
			uint remainder;
	        int dividend;
	        byte bit;
	        uint one = 0x00000001;

	        //set WIDTH to 32
	        WIDTH = 32;

	        // Select the most significant bit of the WIDTH-bit remainder.
	        TOPBIT = one << (WIDTH - 1);

	        // Perform modulo-2 division, a byte at a time.
			for (dividend = 0; dividend < 256; ++dividend)
			{
				// Start with the dividend followed by zeros: shift the byte into the top 8 bits of the remainder.
				remainder = (uint)(dividend << (WIDTH - 8));

				// Binary long division goes MSB to LSB; subtraction in modulo-2 is XOR.
				for (bit = 8; bit > 0; --bit)
				{
					// Try to divide the current data bit.
					if ((remainder & TOPBIT) != 0)
					{
						// The polynomial is XORed in only when the bit about to be shifted out is
						// set. Shifting first drops that bit, which stands in for the implicit
						// x^32 term.
						remainder = (remainder << 1) ^ polynomial;
					}
					else
					{
						// shift but don't divide by the polynomial.
						remainder = (remainder << 1);
					}
					
				} //endfor

				//Store the result into the table
				crcTable[dividend] = remainder;
	
			} //endfor
			
		}	//endfunc --CRCInit
			
		#endregion

		#region CRC_FAST
		/**
		* @brief 	Compute the CRC of a given message.
		* 
		* @param 	message		The message bytes.
		* @param 	index		Index of the first byte to be integrated.
		* @param 	nBytes		Total message length, in bytes, to be integrated.
		* 
		* @return 	The CRC number based on this message's byte information.
		* 			Reference: http://www.barrgroup.com/Embedded-Systems/How-To/CRC-Calculation-C-Code
		* 
		*/
		public uint CRCFast(byte[] message, int index, int nBytes)
		{
			// The remainder starts as all ones, so leading zero bytes still change the result. The
			// loop reads message[index] through message[index + nBytes - 1], so that whole range
			// must lie inside the array. With nBytes of zero the loop is skipped and the result is
			// 0xffffffff reflected, then XORed with 0xffffffff, which is 0.
			uint remainder = INITIAL_REMAINDER;

			WIDTH = 32;

			int dataindex;
			byte data; //BYTE, is 8-bit unsigned integer, or unsigned char

			for (dataindex = index; dataindex < (nBytes + index); ++dataindex)  //<= could cause out-of-index error...
			{
				// XOR the reflected data byte with the top byte of the remainder to find the table entry,
				// then XOR that entry with the remainder shifted left by 8 bits.
				data = (byte) ( (byte) Reflect(message[dataindex], 8) ^ System.Convert.ToByte(remainder >> (WIDTH - 8)) ); 
				// The table is indexed by the incoming byte XORed with the top byte of the
				// remainder. It only holds valid entries after CRCInit has run. Before that every
				// entry is zero.
				remainder = crcTable[data] ^ (remainder << 8);
			}	//endfor

			//Reference: http://www.barrgroup.com/Embedded-Systems/How-To/CRC-Calculation-C-Code
			WIDTH = 32;
		    // Reflect(remainder, 32) reverses all 32 bits before the final XOR. For the ASCII
		    // bytes "123456789" the result should equal CHECK_VALUE.
		    return this.Reflect(remainder,(byte)WIDTH) ^ FINAL_XOR_VALUE;
		} //endfunc - public uint CRCFast
		#endregion
		#region Reflect
		/*
		*   @brief  Reflect the lowest \a nBits bits of a \a data word.
		*   @param  data         The data word to be reversed.
		*   @param  nBits        Number of bits to reflect.
	    *   Reference: http://www.barrgroup.com/Embedded-Systems/How-To/CRC-Calculation-C-Code
		*   CRC-32 reflects its input bytes and its final remainder, so that the bit order
		*   of the input agrees between implementations and the same checksum results.
		*/ 
		private uint Reflect(uint data, byte nBits)
        {
            uint reflection 		= 0x00000000;
            byte bit;
            uint one 				= 0x00000001;

            //Reflect the data about the center bit.
            for (bit = 0; bit < nBits; ++bit)
            {
                // Bits are taken from the low end and placed from the high end. For example,
                // Reflect(0x01, 8) gives 0x80.
                if ((data & 0x01)!=0)
                {
                    reflection |= (one << ((nBits - 1) - bit));
                }
                data = data >> 1;
            }

            return reflection;

        } //endfunc Reflect

		#endregion
	} //endclass --SsmCRC
}
