/*
 * Unlockable whose currentAmount is a bitmask with one bit per entry of binaryEventIdList, the
 * first entry being the most significant bit. SetBinaryEvent sets the bit of a named event and
 * writes the new mask back, and GetMaxAmount returns the mask with every bit set. Both directions
 * convert through strings of '0' and '1' characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GartaRel
{
    public class ScarletBinaryUnlockable : ScarletUnlockable
    {
        public List<string>  binaryEventIdList = new List<string>();
        public char[] tempBinaryArray;
        
        public int GetMaxAmount()
        {
            var array = new char[binaryEventIdList.Count];
            for(int i = 0; i < array.Length; i++)
            {
                array[i] = '1';
            }

            return FromBinaryCharArrayToInt(array);
        }
        public void SetBinaryEvent(string eventName)
        {
            // With three ids and currentAmount 1 the array is 0,0,1; marking the first id gives
            // 1,0,1, stored as 5, while GetMaxAmount returns 7. tempBinaryArray is this same
            // array, so it ends up with the updated bits; an unknown name changes nothing.
            var currentBinaryArray = IntToBinaryCharArray(currentAmount, binaryEventIdList.Count);
            tempBinaryArray = currentBinaryArray;
            
            int findIndexOf = binaryEventIdList.FindIndex(e => (e == eventName));
            if (findIndexOf != -1)
            {
                
                currentBinaryArray[findIndexOf] = '1';
                currentAmount = FromBinaryCharArrayToInt(currentBinaryArray);
            }
        }
        char[] IntToBinaryCharArray(int number, int bitsize)
        {
            string binaryString = Convert.ToString(number, 2).PadLeft(bitsize, '0');
            return binaryString.ToCharArray();
        }
        int FromBinaryCharArrayToInt(char[] binaryArray)
        {
            int result = Convert.ToInt32(new string(binaryArray), 2);
            return result;
        }
    }
}
