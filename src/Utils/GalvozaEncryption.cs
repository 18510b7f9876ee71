/*
 * Encrypts and decrypts whole files with Rijndael in CBC mode. The key and IV come from two fixed
 * strings held in this class. Both methods build the same key and IV, so a file encrypted here
 * decrypts only with DecryptFile. Any exception is caught and logged through GalvozaLogger, then
 * flushed, so callers get no error signal.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace DashEditor.Utils
{
    public static class GalvozaEncryption
    {
        private static string password = "<secret>";
        private static string ivParam = "testIVcr";

        public static void EncryptFile(String inputFile, String outputFile)
        {
         try
            { 
                UnicodeEncoding UE = new UnicodeEncoding();
                // UnicodeEncoding is UTF-16, giving two bytes per character. The key is therefore
                // twice the password length, and a length that is not a valid Rijndael key size
                // makes the Key setter throw.
                byte[] key = UE.GetBytes(password);
                // "testIVcr" has 8 characters, which is 16 bytes, matching Rijndael's default
                // 128-bit block size.
                byte[] ivKey = UE.GetBytes(ivParam);

                FileStream fsCrypt = new FileStream(outputFile, FileMode.Create);

                RijndaelManaged RMCrypto = new RijndaelManaged();
                RMCrypto.Key = key;
                RMCrypto.IV = ivKey; 
                RMCrypto.Mode = CipherMode.CBC;

                ICryptoTransform ct = RMCrypto.CreateEncryptor();
                CryptoStream cs = new CryptoStream(fsCrypt,
                    ct,
                    CryptoStreamMode.Write);

                // OpenOrCreate makes a missing input file come into being empty, so encryption
                // still produces output holding only a padding block.
                FileStream fsIn = new FileStream(inputFile, FileMode.OpenOrCreate);

                int data;
                // Copies one byte at a time until ReadByte returns -1 at end of stream.
                while ((data = fsIn.ReadByte()) != -1)
                {
                    cs.WriteByte((byte)data);
                }

                fsIn.Close();
                // Closing the CryptoStream writes the final padded block, so it must happen before
                // the output is considered complete.
                cs.Close();
                fsCrypt.Close();
            }
            catch ( Exception e )
            {
                GalvozaLogger.Log( "[GalvozaEncryption].EncryptFile() : " + e.Message );
                GalvozaLogger.Flush();
            }  
        }

        public static void DecryptFile(String inputFile, String outputFile)
        {
         try
            { 
                UnicodeEncoding UE = new UnicodeEncoding();
                byte[] key = UE.GetBytes(password);
                byte[] ivKey = UE.GetBytes(ivParam);

                // The input must already exist; FileMode.Open throws otherwise, and that exception
                // is logged.
                FileStream fsCrypt = new FileStream(inputFile, FileMode.Open);

                RijndaelManaged RMCrypto = new RijndaelManaged();
                RMCrypto.Key = key;
                RMCrypto.IV = ivKey;
                RMCrypto.Mode = CipherMode.CBC;

                ICryptoTransform ct = RMCrypto.CreateDecryptor();
                CryptoStream cs = new CryptoStream(fsCrypt,
                    ct,
                    CryptoStreamMode.Read);

                FileStream fsOut = new FileStream(outputFile, FileMode.Create);

                int data;
                // A wrong key or damaged padding makes the CryptoStream throw while reading. The
                // output file may then hold a partial result.
                while ((data = cs.ReadByte()) != -1)
                    fsOut.WriteByte((byte)data);

                fsOut.Close();
                cs.Close();
                fsCrypt.Close();
            }
            catch ( Exception e )
            {
               GalvozaLogger.Log( "[GalvozaEncryption].DecryptFile() : " + e.Message );
               GalvozaLogger.Flush();
            }  
        }
    }
}
