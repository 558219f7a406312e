namespace MultiConf.Classes
{
    /// <summary>
    /// The first three helpers take a mask, not a position: TurnBitOn(0x10, 0x03) gives 0x13.
    /// </summary>
    public static class BitManipulations
    {
        /// <summary>
        /// Function to turn on a specific bit at any position
        /// </summary>
        /// <param name="value">The number we will be manipulating</param>
        /// <param name="bitToTurnOn">The bit we will be setting to 1 at the end of the function</param>
        /// <returns>The number with the required bit turned on</returns>
        public static int TurnBitOn(int value, int bitToTurnOn)
        {
            return value | bitToTurnOn;
        }

        /// <summary>
        /// Function to turn off a specific bit
        /// </summary>
        /// <param name="value">The number we will be manipulating</param>
        /// <param name="bitToTurnOff">The bit we will be setting to 0 at the end of the function</param>
        /// <returns>The number with the required bit turned off</returns>
        public static int TurnBitOff(int value, int bitToTurnOff)
        {
            return value & (~bitToTurnOff);
        }

        /// <summary>
        /// Function to flip a specific bit
        /// </summary>
        /// <param name="value">The number we will be manipulating</param>
        /// <param name="bitToFlip">The bit we will be flipping</param>
        /// <returns>The number with the required bit flipped</returns>
        public static int FlipBit(int value, int bitToFlip)
        {
            return value ^ bitToFlip;
        }

        /// <summary>
        /// Function to turn on a specific bit based on its position assuming the rightmost bit has a position of 0
        /// </summary>
        /// <param name="value">The number we will be manipulating</param>
        /// <param name="bitPosition">The position of the bit we will be setting to 1 at the end of the function</param>
        /// <returns>The number with the required bit turned on</returns>
        public static int TurnBitPositionOn(int value, int bitPosition)
        {
            // C# masks the shift count to 5 bits, so position 33 acts as position 1.
            return value | (1 << bitPosition);
        }

        /// <summary>
        /// Function to turn off a specific bit based on its position assuming the rightmost bit has a position of 0
        /// </summary>
        /// <param name="value">The number we will be manipulating</param>
        /// <param name="bitPosition">The position of the bit we will be setting to 0 at the end of the function</param>
        /// <returns>The number with the required bit turned off</returns>
        public static int TurnBitPositionOff(int value, int bitPosition)
        {
            // Example: TurnBitPositionOff(0xFF, 3) gives 0xF7.
            return value & ~(1 << bitPosition);
        }

        /// <summary>
        /// Function to flip a specific bit value based on its position assuming the rightmost bit has a position of 0
        /// </summary>
        /// <param name="value">The number we will be manipulating</param>
        /// <param name="bitPosition">The position of the bit we will be flipping</param>
        /// <returns>The number with the required bit flipped</returns>
        public static int FlipBitPosition(int value, int bitPosition)
        {
            return value ^ (1 << bitPosition);
        }

        /// <summary>
        /// Only ORs bits in, never clears them: setBitsInByte(0x81, 0x03, 2) gives 0x8D, and bits
        /// shifted past bit 7 are dropped by the byte cast.
        /// </summary>
        public static byte setBitsInByte(byte initialValue, byte valueToSet, byte startingPositionFromRight = 0)
        {
            // A byte is never below zero, so only positions above 7 return 0, which also discards
            // initialValue.
            if (startingPositionFromRight > 7 || startingPositionFromRight < 0)
            {
                return 0;
            }
            return (byte)(initialValue | (valueToSet << startingPositionFromRight));
        }
    }
}
