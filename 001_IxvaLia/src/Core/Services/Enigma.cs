/*
 * Builds the access key sent in request headers: a 512-character random alphanumeric string in
 * which two characters are copied to positions derived from the four-part app version, so
 * CheckCode can test the same positions. Secure attaches this key, the version, the edition name
 * and device identifiers to an HttpClient. AppVersion pads a three-part version so that the strict
 * four-part check accepts it.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using IxvaLia.Core.Interfaces;
using NorraZo.Core.Services;

namespace IxvaLia.Core.Services
{
    public static class Enigma
    {
        static readonly RandomNumberGenerator randomGenerator = RandomNumberGenerator.Create();

        /// <summary>
        /// Returns a value in 0..maxValue-1 from four random bytes; the lock serialises access to
        /// the shared generator across threads.
        /// </summary>
        static int NextRandom(int maxValue)
        {
            var bytes = new byte[4];
            lock (randomGenerator)
            {
                randomGenerator.GetBytes(bytes);
            }
            return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)maxValue);
        }

        public static string GenerateCode(int length)
        {
            var code = "";

            for (int i = 0; i < length; i++)
            {
                var randNum = NextRandom(62);
                // Maps 0-9 to '0'-'9', 10-35 to 'A'-'Z' and 36-61 to 'a'-'z': for example 12
                // becomes 67 ('C') and 40 becomes 101 ('e').
                randNum = randNum < 10 ? randNum + 48 : randNum < 36 ? randNum + 65 - 10 : randNum + 97 - 10 - 26;
                code += (char)randNum;
            }

            return code;
        }

        public static string GenerateCode()
        {
            return GenerateCode(6);
        }

        public static string GenerateAccessCode(string version)
        {
               // Each part must be one or two digits, so every part is 0..99 and every index used
               // below stays within the 512 characters.
               if (version == null || !Regex.IsMatch(version, @"^\d{1,2}\.\d{1,2}\.\d{1,2}\.\d{1,2}$"))
            {
                throw new ArgumentException("wrong version");
            }

            var code = GenerateCode(512);

            var sourceVer = version.Split(new string[] { "." }, StringSplitOptions.None);
            int[] ver = new int[4];
            for (var i = 0; i < sourceVer.Length; i++)
            {
                ver[i] = IntValidate(sourceVer[i], 0);
            }
            Console.WriteLine(string.Join(".", ver));
            Console.WriteLine(version);
            var beg = code.Substring(0, 99 + ver[0]);
            var con = code.Substring(199 + ver[1], 1);
            var end = code.Substring(100 + ver[0]);
            code = beg + con + end;
            // For the same version this copies index 403 into index 302. The ranges 99-198,
            // 199-298, 299-398 and 399-498 never overlap, so this step cannot disturb the first
            // pair.
            beg = code.Substring(0, 299 + ver[2]);
            con = code.Substring(399 + ver[3], 1);
            end = code.Substring(300 + ver[2]);
            code = beg + con + end;

            return code;
        }

        public static bool CheckCode(string version, string code)
        {
             if (version == null || !Regex.IsMatch(version, @"^\d{1,2}\.\d{1,2}\.\d{1,2}\.\d{1,2}$") || code == null || code.Length < 512)
            {
                throw new ArgumentException("wrong params");
            }

            var sourceVer = version.Split(new string[] { "." }, StringSplitOptions.None);
            int[] ver = new int[4];
            for (var i = 0; i < sourceVer.Length; i++)
            {
                ver[i] = IntValidate(sourceVer[i], 0);
            }

            //Condition on indexes
            if (code.ElementAt(99 + ver[0]) != code.ElementAt(199 + ver[1])
                || code.ElementAt(299 + ver[2]) != code.ElementAt(399 + ver[3]))
            {
                return false;
            }

            return true;
        }

        public static int IntValidate(string intStr, int defaultNum)
        {
            int valueNum = -1;
            if (!int.TryParse(intStr, out valueNum))
            {
                return defaultNum;
            }
            return valueNum;
        }

        /// <summary>
        /// Each call generates a new key and adds further values under the same header names, so
        /// call it once per client. It throws ArgumentException when the app version does not fit
        /// the four-part format.
        /// </summary>
        public static HttpClient Secure(this HttpClient client)
        {
            client.DefaultRequestHeaders.Add("version", AppVersion);
            client.DefaultRequestHeaders.Add("key", GenerateKey());
            client.DefaultRequestHeaders.Add("application", VersionType);

            client.DefaultRequestHeaders.Add("serialnumber", DeviceId);
            client.DefaultRequestHeaders.Add("androidId", AndroidId);
			
            return client;
        }

        static string AppVersion
        {
            get
            {
                var version = DependencyService.Resolve<IDeviceInfo>().AppVersion;
                if (!string.IsNullOrEmpty(version) && Regex.IsMatch(version, @"\d{1,2}.\d{1,2}.\d{1,2}") && !Regex.IsMatch(version, @"\d{1,2}.\d{1,2}.\d{1,2}.\d{1,2}"))
                {
                    version += ".0";
                }
                return version;
            }
        }

        static string VersionType
        {
            get
            {
                switch (VersionManager.VersionType)
                {
                    case SanVersionType.Standart:
                        return "IxvaLia";
                    case SanVersionType.iOS:
                        return "IxvaLia iOS";
                    case SanVersionType.PRO:
                        return "IxvaLia PRO";
                    // Any other edition value is sent under the iOS name.
                    default:
                        return "IxvaLia iOS";
                }
            }
        }

        public static string DeviceId
        {
            get
            {
                return DependencyService.Resolve<IDeviceInfo>().DeviceId;
            }
        }

        public static string AndroidId
        {
            get
            {
                return DependencyService.Resolve<IDeviceInfo>().AppId;
            }
        }

        static string GenerateKey()
        {
            var key = GenerateAccessCode(AppVersion);

            return key;
        }
    }
}
