/*
 * Manages the licence for one machine. A machine code is an MD5 hash seeded with a network
 * adapter's MAC address, and registration posts it to a web form that returns a RegResult. The
 * RegResult is stored in settings as AES-encrypted Base64 and read back at start. LicenceEntity, a
 * bindable model, decrypts the RegResult's hex product code using the machine code as the AES key,
 * then reads the resulting 8-byte record through ProductInfo. Security supplies the AES transforms
 * and HexadecimalEncoding converts between bytes and hex text, including the dash-grouped machine
 * code form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Management;
using System.Net.NetworkInformation;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json;
using EltaRo.Model;
using EltaRo.Properties;

namespace CyriVex.Security
{
    public class LicenceEntity : ViewModelBase
    {
        private string _mcode;
        private string _pcode;
        private string _name;
        private string _email;
        private string _mobile;
        private DateTime _expiryDate;
        private DateTime _regDate;
        private bool _isvalid = false;
        private bool _canRegister;

        public bool IsValid
        {
            get { return _isvalid; }
            set {
                // Every assignment recomputes CanRegister: registering stays possible while the
                // licence is invalid or already expired.
                SetProperty(ref _isvalid, value);
                CanRegister = !value || IsExpired;
            }
        } 


        public bool CanRegister
        {
            get { return _canRegister; }
            set { SetProperty(ref _canRegister, value); }
        }


        public string MachineCode
        {
            get
            {
                return _mcode;
            }

            set
            {
                SetProperty(ref _mcode, value);
            }
        }

        public string ProductCode
        {
            get
            {
                return _pcode;
            }

            set
            {
                SetProperty(ref _pcode, value);
            }
        }

        public string Email
        {
            get
            {
                return _email;
            }

            set
            {
                SetProperty(ref _email, value);
            }
        }

        public string Mobile
        {
            get
            {
                return _mobile;
            }

            set
            {
                SetProperty(ref _mobile, value);
            }
        }

        public string BusinessName
        {
            get
            {
                return _name;
            }

            set
            {
                SetProperty(ref _name, value);
            }
        }

        public DateTime ExpiryDate
        {
            get
            {
                return _expiryDate;
            }

            set
            {
                SetProperty(ref _expiryDate, value);
            }
        }

        public DateTime RegDate
        {
            get
            {
                return _regDate;
            }

            set
            {
                SetProperty(ref _regDate, value);
            }
        }

        /// <summary>
        /// Recomputed against the current time on each read, and no change notification is raised
        /// when it flips.
        /// </summary>
        public bool IsExpired
        {
            get { return ExpiryDate < DateTime.Now; }
        }

        /// <summary>
        /// Backed by application settings rather than licence data, and saved to disk on every set.
        /// </summary>
        public bool IsEncrypted
        {
            get { return Settings.Default.Encrypted; }
            set {
                Settings.Default.Encrypted = value;
                Settings.Default.Save();
                OnPropertyChanged("IsEncrypted");
            }
        }

        public bool KeepOriginal
        {
            get { return Settings.Default.KeepOriginal; }
            set
            {
                Settings.Default.KeepOriginal = value;
                Settings.Default.Save();
                OnPropertyChanged("KeepOriginal");
            }
        }


        public LicenceEntity()
        {
            _expiryDate = DateTime.Now;
            _regDate = DateTime.Now;
        }

        /// <summary>
        /// The machine code is 16 MD5 bytes written as 32 hex digits with dashes; HexToByte strips
        /// the dashes and yields 16 bytes, an AES-128 key. A wrong key normally fails the padding
        /// check and throws, so callers must catch.
        /// </summary>
        public bool Load(RegResult reg)
        {
            if (reg == null) return false;
            Security sec = new Security();
            byte[] dat = HexadecimalEncoding.HexToByte(reg.pcode);
            dat = sec.Decrypt(dat, reg.mcode);
            return update(reg, new ProductInfo(dat));
        }

        /// <summary>
        /// Settings are saved whether or not the licence is valid, but not if Load throws first.
        /// </summary>
        public bool Update(RegResult reg)
        {
            bool res = Load(reg);
            Settings.Default.Licence = ProductInfo.GetJson(reg);
            Settings.Default.Save();
            return res;
        }

        /// <summary>
        /// Fields change only when the product byte matches; otherwise the entity keeps its
        /// previous values and false is returned.
        /// </summary>
        private bool update(RegResult reg, ProductInfo productInfo)
        {
            if (productInfo.IsValid)
            {
                MachineCode = reg.mcode;
                ProductCode = reg.pcode;
                Email = reg.email;
                BusinessName = reg.name;
                Mobile = reg.mobile;
                RegDate = productInfo.RegistredDate;
                ExpiryDate = productInfo.ExpiryDate;
                IsValid = productInfo.IsValid;
            }
            return productInfo.IsValid;
        }
    }

    /// <summary>
    /// ToString returns Name so list controls show the adapter description while Value carries the
    /// code.
    /// </summary>
    public class ObjectMap<T>
    {
        public T Value;
        public string Name;

        public override string ToString()
        {
            return Name;
        }
    }
    /// <summary>
    /// One entry per adapter that is Ethernet or Wi-Fi, can send, and whose description lacks
    /// "Virtual" or "Pseudo" (case-sensitive match).
    /// </summary>
    public class MachineCodeList : List<ObjectMap<String>>
    {
        public MachineCodeList()
        {
            NetworkInterface[] nfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface inf in nfaces)
            {
                string name = inf.Description;
                if (inf.IsReceiveOnly || name.Contains("Virtual") || name.Contains("Pseudo")) continue;
                if (inf.NetworkInterfaceType != NetworkInterfaceType.Ethernet &&
                    inf.NetworkInterfaceType != NetworkInterfaceType.Wireless80211)
                    continue;
                ObjectMap<string> obj = new ObjectMap<string>();
                obj.Value = ProductInfo.GenerateMachineCode(inf);
                obj.Name = name;
                Add(obj);
            }
        }
    }

    /// <summary>
    /// Lower-case property names match the JSON keys of the registration reply; DoRegister reads
    /// only data and ignores success.
    /// </summary>
    public class WPResult
    {
        public bool success { get; set; }
        public RegResult data { get; set; }
    }

    public class RegResult
    {
        public string error { get; set; }
        public string mcode { get; set; }
        public string pcode { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string mobile { get; set; }
    }

    /// <summary>
    /// Views an 8-byte record: bytes 0 to 2 hold registration year offset, month and day, byte 3 a
    /// validity code, byte 4 a user count, byte 5 the product code, bytes 6 and 7 a customer code.
    /// </summary>
    public class ProductInfo
    {
        const int PRODUCT_CODE = 21;

        private const int regYear = 0;
        private const int regMonth = 1;
        private const int regDate = 2;

        private const int validUpto = 3;
        private const int noUsers = 4;

        private const int prodcutCode = 5;
        private const int custHighCode = 6;
        private const int custLowCode = 7;




        /// <summary>
        /// The constructor replaces this array with the caller's without checking its length;
        /// reading any field of a shorter array throws IndexOutOfRangeException.
        /// </summary>
        private byte[] productInfo = new byte[8];

        public ProductInfo(byte[] dat)
        {
            productInfo = dat;
        }

        public byte[] LicenceCode
        {
            get
            {
                return productInfo;
            }

        }

        public int NumberOfUsers
        {
            get
            {
                return productInfo[noUsers];
            }
            set
            {
                productInfo[noUsers] = (byte)value;
            }
        }

        public int ProductCode
        {
            get
            {
                return productInfo[prodcutCode];
            }
            set
            {
                productInfo[prodcutCode] = (byte)value;
            }
        }
        public int CustomerCode
        {
            get
            {
                // Big-endian pair: high byte 0x01 and low byte 0x2C give 256 + 44 = 300; the
                // setter keeps only the low 16 bits.
                return (productInfo[custHighCode] << 8) | productInfo[custLowCode];
            }
            set
            {
                productInfo[custHighCode] = (byte)((value >> 8) & 0xFF);
                productInfo[custLowCode] = (byte)((value >> 0) & 0xFF);
            }
        }

        public DateTime RegistredDate
        {
            get
            {
                // Byte value n gives year 2000 + n, so years 2000 to 2255 fit; a month or day byte
                // outside the calendar makes the DateTime constructor throw.
                return new DateTime(2000 + productInfo[regYear], productInfo[regMonth], productInfo[regDate]);
            }
            set
            {
                DateTime date = (DateTime)value;
                productInfo[regYear] = (byte)(date.Year - 2000);
                productInfo[regMonth] = (byte)(date.Month);
                productInfo[regDate] = (byte)(date.Day);
            }
        }

        public DateTime ExpiryDate
        {
            get
            {
                DateTime date = new DateTime(RegistredDate.Ticks);
                // Codes 1 to 3 add that many months, 4 adds six months, 5 to 10 add 1, 2, 3, 5, 10
                // or 50 years, and any other code makes expiry equal the registration date.
                switch (productInfo[validUpto])
                {
                    case 1: return date.AddMonths(1);
                    case 2: return date.AddMonths(2);
                    case 3: return date.AddMonths(3);
                    case 4: return date.AddMonths(6);

                    case 5: return date.AddYears(1);
                    case 6: return date.AddYears(2);
                    case 7: return date.AddYears(3);
                    case 8: return date.AddYears(5);
                    case 9: return date.AddYears(10);
                    case 10: return date.AddYears(50);
                    default: return date;
                }
            }
        }

        public bool IsValid
        {
            get
            {
                // Only the product byte is compared with PRODUCT_CODE; the other bytes are not
                // checked here.
                return ProductCode == PRODUCT_CODE;
            }
        }

        public bool IsExpired
        {
            get
            {
                return ExpiryDate < DateTime.Now;
            }
        }
        /// <summary>
        /// Sends the machine code, contact fields and product number as a URL-encoded form and
        /// returns the reply's data member; the HTTP status is not checked, and an empty body
        /// leaves obj null so reading data throws.
        /// </summary>
        public static async Task<RegResult> DoRegister(string mcode, string cname = "", string mobile = "", string email = "")
        {
            HttpClientHandler handler = new HttpClientHandler();


            HttpClient client = new HttpClient(handler);
            Dictionary<string, string> values = new Dictionary<string, string>
            {
                { "scsr_json", "true"},
               { "scsr_postback", "postback"},
                { "scsr_cname", cname},
                { "scsr_mobile", mobile},
                { "scsr_email", email },
                { "scsr_mccode", mcode},
                { "scsr_product", $"{PRODUCT_CODE}"},
            };

            FormUrlEncodedContent content = new FormUrlEncodedContent(values);

            HttpResponseMessage response = await client.PostAsync("https://vendor.example/register-software/", content);

            string responseString = await response.Content.ReadAsStringAsync();
            var obj = JsonConvert.DeserializeObject<WPResult>(responseString);
            return obj.data;
        }


        /// <summary>
        /// Built on first access and then reused for the process lifetime, so adapters added later
        /// are not seen.
        /// </summary>
        static MachineCodeList _machineCode;

        public static MachineCodeList MachineCodes
        {
            get
            {
                if (_machineCode == null)
                    _machineCode = new MachineCodeList();
                return _machineCode;
            }
        }

        /// <summary>
        /// The MAC bytes overwrite the start of the ASCII key bytes before hashing; the 16-byte MD5
        /// result becomes eight dash-separated groups of four hex digits.
        /// </summary>
        public static String GenerateMachineCode(NetworkInterface inf)
        {
            byte[] byteArray = inf.GetPhysicalAddress().GetAddressBytes();
            byte[] byteCode = Encoding.ASCII.GetBytes(Security.KEY);
            for (int i = 0; i < byteArray.Length; i++)
                byteCode[i] = byteArray[i];
            byteCode = MD5.Create().ComputeHash(byteCode);
            return HexadecimalEncoding.ByteToKeyString(byteCode);
        }

        /// <summary>
        /// Exact, case-sensitive match against the cached adapter codes.
        /// </summary>
        public static bool IsValidMachineCode(string machineCode)
        {
            foreach (ObjectMap<string> obj in MachineCodes)
                if (obj.Value.Equals(machineCode))
                    return true;
            return false;
        }
        /// <summary>
        /// JSON is encoded as ASCII, encrypted with the default key and Base64-encoded; Load below
        /// reverses these steps in the opposite order.
        /// </summary>
        public static string GetJson(RegResult regResult)
        {
            string json = JsonConvert.SerializeObject(regResult);
            byte[] dat = Encoding.ASCII.GetBytes(json);
            Security sec = new Security();
            dat=sec.Encrypt(dat);
            json = Convert.ToBase64String(dat);
            return json;
        }

        /// <summary>
        /// Bad Base64, a failed decryption or malformed JSON all end in null rather than an
        /// exception.
        /// </summary>
        public static RegResult Load(string json)
        {
            try
            {
                byte[] dat = Convert.FromBase64String(json);
                Security sec = new Security();
                dat = sec.Decrypt(dat);
                json = Encoding.ASCII.GetString(dat);
                return JsonConvert.DeserializeObject<RegResult>(json);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public class Security
    {
        private const string IV = "IV_PLACEHOLDER16";
        public const string KEY = "KEY_PLCH";
        SymmetricAlgorithm GetAlgorithm(string key = null)
        {
            // CBC with PKCS7 and a fixed IV; a supplied key is hex-decoded and must come to 16, 24
            // or 32 bytes, otherwise setting Key throws.
            return new AesManaged
            {
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7,
                IV = Encoding.ASCII.GetBytes(IV),
                Key = key == null ? Encoding.ASCII.GetBytes("AES_KEY_PLACEHLD") : HexadecimalEncoding.HexToByte(key),
            };
        }
        public byte[] Decrypt(byte[] input, string key = null)
        {
            var algo = GetAlgorithm(key).CreateDecryptor();
            // The whole buffer goes through one TransformFinalBlock call, which also checks and
            // removes the padding.
            return algo.TransformFinalBlock(input, 0, input.Length);
        }
        public byte[] Encrypt(byte[] input, string key = null)
        {
            var algo = GetAlgorithm(key).CreateEncryptor();
            return algo.TransformFinalBlock(input, 0, input.Length);
        }
    }

    public class HexadecimalEncoding
    {
        /// <summary>
        /// A dash goes before every even-indexed byte except the first: bytes AB, 01, 02 become
        /// "AB01-02".
        /// </summary>
        public static string ByteToKeyString(byte[] bytes)
        {
            var builder = new StringBuilder();
            int i = 0;
            foreach (var b in bytes)
            {
                if (i % 2 == 0 && i != 0)
                    builder.Append('-');
                builder.Append(b.ToString("X2"));
                i++;
            }
            return builder.ToString();
        }

        public static string ByteToHexString(byte[] bytes)
        {
            var builder = new StringBuilder();
            foreach (var b in bytes)
            {
                builder.Append(b.ToString("X2"));
            }
            return builder.ToString();
        }

        public static string ByteToHexString(string str)
        {
            return ByteToHexString(Encoding.ASCII.GetBytes(str));
        }


        /// <summary>
        /// Dashes are removed first, so dashed and plain forms both work; an odd trailing digit is
        /// dropped and a non-hex pair throws FormatException.
        /// </summary>
        public static byte[] HexToByte(string hexString)
        {
            hexString = hexString.Replace("-", "");
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            return returnBytes;
        }

        public static string HexToByteString(string hexString)
        {
            return Encoding.ASCII.GetString(HexToByte(hexString));
        }

    }
}
