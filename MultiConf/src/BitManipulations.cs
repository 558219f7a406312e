using System.Linq;

namespace MultiConf
{
    /// <summary>
    /// Helpers take either a mask (several bits at once) or a zero-based bit position.
    /// </summary>
    public static class BitManipulations
    {
        /// <summary> 
        /// turns bits on 
        /// e.g.   1001 
        ///      | 0110 
        ///     =1111 
        /// </summary> 
        public static int TurnBitOn(int value, int bitToTurnOn)
        {
            return value | bitToTurnOn;
        }

        /// <summary> 
        /// turns bits off 
        /// E.g.   1001 
        ///      & ~0110 
        ///      = 1001 
        /// </summary> 
        public static int TurnBitOff(int value, int bitToTurnOff)
        {
            return value & ~(bitToTurnOff);
        }

        /// <summary> 
        /// E.g.   10001 
        ///        00100 
        ///      =10101 
        /// </summary> 
        public static int FlipBit(int value, int bitToFlip)
        {
            return value ^ bitToFlip;
        }

        /// <summary> 
        /// Turn bit on based a bit position 
        /// E.g    1001 
        ///      | 1 << 1  
        ///      = 1011 
        /// </summary> 
        public static int TurnBitPositionOn(int value, int bitPosition)
        {
            // Shift binds tighter than |, so this is value | (1 << bitPosition). C# masks the
            // shift count to 5 bits, so position 33 acts as 1.
            return value | 1 << bitPosition; //powers of 2  
        }

        /// <summary> 
        /// Turn bit off based a bit position 
        /// E.g    1001 
        ///      & ~(1 << 01) 
        ///      = 1001 
        /// </summary> 
        public static int TurnBitPositionOff(int value, int bitPosition)
        {
            // Example: value 0b1011, position 1 gives 0b1001.
            return value & ~(1 << bitPosition); 
        }

        /// <summary> 
        /// Flip bit based a bit position 
        /// E.g.   10001 
        ///       ^ 1 << 1  
        ///      = 10011 
        /// </summary> 
        public static int FlipBitPosition(int value, int bitPosition)
        {
            return value ^ (1 << bitPosition); 
        }

        /// <summary>
		/// Set a bit range in a byte, starting from right
		/// initalValue : your initial value
		/// valueToSet : the value to set in the byte (ex : 3 ==> 11)
		/// startingPositionFromRight : the position of the lowest bit of valueToSet
		/// e.g SetBitsInByte(154, 4, 2) ==> will return 154 (0x9A) or 10011010
		/// </summary> 
		public static byte setBitsInByte(byte initialValue, byte valueToSet, byte startingPositionFromRight = 0)
        {
			// Can't set something bigger than 7 or smaller than 0
			// (you can do it, but you'll destroy your initialValue)
			if (startingPositionFromRight > 7 || startingPositionFromRight < 0)
				return 0; 
			// valueToSet is ORed in, so bits already set in initialValue stay set. Example: 0x80,
			// 3, 1 gives 0x86.
			return (byte)(initialValue | valueToSet << startingPositionFromRight);
        }
    }
}
