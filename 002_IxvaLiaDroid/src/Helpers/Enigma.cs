/*
 * Creates and checks random codes tied to a version string. GenerateCode builds unbiased
 * alphanumeric strings from a cryptographic generator. GenerateAccessCode takes a 512-character
 * code and copies two characters to positions derived from the four version numbers. CheckCode
 * accepts a code only when those position pairs match. IntValidate turns each version part into an
 * integer.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace IxvaLia.Droid.Helpers
{
    public class Enigma
    {
        public static string GenerateCode(int length)
        {

            string password = "";
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[1];
                for (int i = 0; i < length; i++)
                {
                    // Bytes of 248 and above are drawn again because 248 is 4 × 62, so the
                    // remainder below is spread evenly over 0–61.
                    do
                    {
                        rng.GetBytes(buffer);
                    } while (buffer[0] >= 248);
                    int tmpCode = buffer[0] % 62;
                    // 0–9 become '0'–'9', 10–35 become 'A'–'Z' and 36–61 become 'a'–'z'; e.g. byte
                    // 200 gives 200 % 62 = 14, then 14 + 55 = 69, which is 'E'.
                    tmpCode = tmpCode < 10
                        ? tmpCode + 48 : tmpCode < 36
                            ? tmpCode + 65 - 10 : tmpCode + 97 - 10 - 26;
                    password += ((char)tmpCode).ToString();
                }
            }
            return password;
        }
        public static string GenerateCode()
        {
            return GenerateCode(6);
        }

        public static string GenerateAccessCode(string version /*2.2.2.3*/)
        {
            if (version == null || !Regex.IsMatch(version, @"\d{1,2}.\d{1,2}.\d{1,2}.\d{1,2}"))
            {
                throw new ArgumentException("wrong version");
            }
            // With at most two digits per part (≤ 99), every index used below stays under 512,
            // e.g. 399 + 99 = 498.
            string accessCode = GenerateCode(512);
            string[] VArr = version.Split(".", StringSplitOptions.None);
            int[] VarIns = new int[4];
            for (int i = 0; i < VArr.Length; i++)
            {
                VarIns[i] = IntValidate(VArr[i], 0);
            }
            Console.WriteLine(String.Join(".", VarIns));
            Console.WriteLine(version);
            string tmpAccessCodeFirstPart = accessCode.Substring(0, 99 + VarIns[0]);
            string tmpAccessCodeMiddleChar = accessCode.Substring(199 + VarIns[1], 1);
            string tmpAccessCodeRightPart = accessCode.Substring(100 + VarIns[0]);
            accessCode = tmpAccessCodeFirstPart + tmpAccessCodeMiddleChar + tmpAccessCodeRightPart;

            // Index 299+v2 takes the character at 399+v3 (301 from 402 in the example); the first
            // step changed only an index below 199, so the two steps don't overlap.
            tmpAccessCodeFirstPart = accessCode.Substring(0, 299 + VarIns[2]);
            tmpAccessCodeMiddleChar = accessCode.Substring(399 + VarIns[3], 1);
            tmpAccessCodeRightPart = accessCode.Substring(300 + VarIns[2]);
            accessCode = tmpAccessCodeFirstPart + tmpAccessCodeMiddleChar + tmpAccessCodeRightPart;
            return accessCode;
        }

        public static bool CheckCode(string version /*2.2.2.3*/, string code)
        {
            if (version == null || !Regex.IsMatch(version, @"\d{1,2}.\d{1,2}.\d{1,4}.\d{1,4}") || code == null || code.Length < 512)
            {
                throw new ArgumentException("wrong params");
            }
            string[] VArr = version.Split(".", StringSplitOptions.None);
            int[] VarIns = new int[4];
            for (int i = 0; i < VArr.Length; i++)
            {
                VarIns[i] = IntValidate(VArr[i], 0);
            }
            // Passes only when both pairs written by GenerateAccessCode hold equal characters.
            if (code.ElementAt(99 + VarIns[0]) != code.ElementAt(199 + VarIns[1])
                || code.ElementAt(299 + VarIns[2]) != code.ElementAt(399 + VarIns[3]))
            {
                return false;
            }
            return true;
        }

        public static int IntValidate(string intStr, int defaultNum)
        {

            int s = -1;
            if (!int.TryParse(intStr, out s))
            {
                return defaultNum;
            }
            return s;
        }
    }
}
