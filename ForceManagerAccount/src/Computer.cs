/*
 * Identifies the running machine by four hardware strings read through WMI: the BIOS serial, the
 * processor id, the serial of the volume holding the executing assembly, and a MAC address. An
 * account file stores up to 50 such records, each encrypted with the user's key. The table starts
 * at offset 55 and has 50 slots of 272 bytes, each a 16-byte IV followed by a 256-byte AES-CBC
 * record; an all-zero IV marks an empty slot. GetRegisteredIndex finds the current machine by
 * decrypting slots and comparing them with tolerance. Write fills the first empty slot or evicts
 * the least recently accessed one, then refreshes the header MD5.
 */
using System;
using System.Management;
using System.Text;
using System.IO;
using System.Reflection;

namespace ForceManagerAccount
{
    /// <summary>
    /// Represents a hardware combination to uniquely identify a computer.
    /// </summary>
    internal sealed class Computer
    {
        /// <summary>
        /// Slot in the computer table, from 0 to 49. The value -1 means the computer has no slot
        /// yet, which makes Write search for one.
        /// </summary>
        public int i32Index = -1;

        public string strMachineName = string.Empty;

        private string strBIOSSerialNumber = string.Empty;

        private string strProcessorId = string.Empty;

        private string strVolumeSerialNumber = string.Empty;

        private string strMACAddress = string.Empty;

        /// <summary>
        /// Set at construction, so a freshly detected computer carries the time it was created.
        /// Write stores this value without refreshing it. When the table is full, Write compares
        /// the stored values to choose which slot to evict.
        /// </summary>
        private DateTime dtLastAcceess = DateTime.Now;

        /// <summary>
        /// The table begins right after the 55-byte header. With 50 slots of 272 bytes it ends at
        /// 55 + 13600 = 13655, which is Settings.i32SettingsOffset.
        /// </summary>
        public const int i32ComputerTableOffset = 55;

        private const int i32AlignmentSize = 0;

        /// <summary>
        /// The 256 bytes are laid out as 32 for the machine name, 128 for the BIOS serial, 32 for
        /// the processor id, 22 for the volume serial, 34 for the MAC address and 8 for the access
        /// time. 256 bytes are 16 AES blocks, a whole number as AESCrypt requires.
        /// </summary>
        public const int i32RecordSize = 256;

        /// <summary>
        /// Serializes the data of a computer into a byte array.
        /// </summary>
        public byte[] ToByteArray()
        {
            int i32Index = 0x00000000;

            // Each string is written as UTF-16 at its fixed offset, two bytes per character, with
            // no terminator. Unused bytes stay zero, and ToUnicodeString stops there when reading
            // back. Each string must fit its field: 16, 64, 16, 11 and 17 characters. A
            // colon-separated 17-character MAC fills its 34 bytes exactly.
            byte[] bArr = new byte[i32RecordSize];

            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strMachineName), 0x00000000, bArr, i32Index, strMachineName.Length * 2);

            i32Index += 32;
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strBIOSSerialNumber), 0x00000000, bArr, i32Index, strBIOSSerialNumber.Length * 2);

            i32Index += 128;
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strProcessorId), 0x00000000, bArr, i32Index, strProcessorId.Length * 2);

            i32Index += 32;
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strVolumeSerialNumber), 0x00000000, bArr, i32Index, strVolumeSerialNumber.Length * 2);

            i32Index += 22;
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strMACAddress), 0x00000000, bArr, i32Index, strMACAddress.Length * 2);

            i32Index += 34;
            // ToBinary and FromBinary round-trip the value together with its DateTimeKind.
            Buffer.BlockCopy(BitConverter.GetBytes(dtLastAcceess.ToBinary()), 0x00000000, bArr, i32Index, 8);

            return bArr;
        }

        /// <summary>
        /// Deserializes the data of the current instance to a byte array starting from a specified index.
        /// </summary>
        public bool FromByteArray(byte[] bArr, int i32Index)
        {
            // When fewer than 256 bytes remain after i32Index, returns false and leaves the fields
            // unchanged.
            if (null == bArr || i32RecordSize > bArr.Length - i32Index)
            {
                return false;
            }

            // Each field is read up to its first zero UTF-16 unit, or across its full width if it
            // has none. The instance's slot index is not touched here.
            strMachineName = bArr.ToUnicodeString(i32Index, 32);

            i32Index += 32;
            strBIOSSerialNumber = bArr.ToUnicodeString(i32Index, 128);

            i32Index += 128;
            strProcessorId = bArr.ToUnicodeString(i32Index, 32);

            i32Index += 32;
            strVolumeSerialNumber = bArr.ToUnicodeString(i32Index, 22);

            i32Index += 22;
            strMACAddress = bArr.ToUnicodeString(i32Index, 34);

            i32Index += 34;
            dtLastAcceess = DateTime.FromBinary(BitConverter.ToInt64(bArr, i32Index));

            return true;
        }

        /// <summary>
        /// Determines whether the hardware specification of a computer instance equals to the current instance.
        /// </summary>
        public bool Equals(Computer cmptr)
        {
            // Counts how many of the four hardware strings differ; the machine name and access
            // time are ignored. For example, a changed network adapter alone gives 1 and still
            // matches, while a new adapter plus a different volume serial gives 2 and does not.
            int i32Count = 0x00000000;

            // An ordinal comparison, so a difference in case counts as a mismatch. Two empty
            // strings count as equal, which is what both sides hold when a WMI query fails on
            // each.
            if (false == string.Equals(cmptr.strBIOSSerialNumber, strBIOSSerialNumber))
            {
                i32Count++;
            }

            if (false == string.Equals(cmptr.strProcessorId, strProcessorId))
            {
                i32Count++;
            }

            if (false == string.Equals(cmptr.strVolumeSerialNumber, strVolumeSerialNumber))
            {
                i32Count++;
            }

            if (false == string.Equals(cmptr.strMACAddress, strMACAddress))
            {
                i32Count++;
            }

            // To tolerate hardware modification, return true if account file contains at least 3 of 4 detected computer hardware.
            return (1 >= i32Count);
        }
        
        /// <summary>
        /// Detects current computer hardware to create a computer instance.
        /// </summary>
        public static Computer GetCurrentComputer()
        {
            // Fields not set here keep their defaults: i32Index is -1 and the access time is now.
            // The volume is the root of the executing assembly's path with its trailing separator
            // trimmed, so C:\ becomes C:, the form compared with Win32_LogicalDisk DeviceID.
            return new Computer()
            {
                strMachineName = Environment.MachineName,
                strBIOSSerialNumber = Computer.GetBIOSSerialNumber(),
                strProcessorId = Computer.GetProcessorId(),
                strVolumeSerialNumber = Computer.GetVolumeSerialNumber(Path.GetPathRoot(Assembly.GetExecutingAssembly().Location).TrimEnd(Path.DirectorySeparatorChar)),
                strMACAddress = Computer.GetMACAddress()
            };
        }

        /// <summary>
        /// Determines whether an account file contains current computer.
        /// </summary>
        public static bool IsRegistered(User usr, string strFile)
        {
            // Any slot index from 0 to 49 counts as registered; -1 means no slot matched.
            return -1 != GetRegisteredIndex(usr, strFile);
        }

        /// <summary>
        /// Saves the computer record of current computer to an account file and assigns its index to the user instance.
        /// </summary>
        public static bool Register(User usr, string strFile)
        {
            // Always writes a new record without first checking whether the machine is already
            // present. The chosen slot is not passed back to the caller.
            return SetRegisteredIndex(usr, strFile);
        }

        /// <summary>
        /// Returns the computer index of current computer in an account file.
        /// </summary>
        public static int GetRegisteredIndex(User usr, string strFile)
        {
            try
            {
                // Opens the account file for read access permission.
                using (FileStream fstrm = File.Open(strFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    return GetRegisteredIndex(usr, fstrm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the computer index of current computer in an account file.
        /// </summary>
        public static int GetRegisteredIndex(User usr, FileStream fstrm)
        {
            int i32Index = 0x00000000;
            int i32Offset = 0x00000000;

            Computer current = null;
            Computer cmptr = null;

            byte[] bIV = null;
            byte[] bKey = null;
            byte[] bEncrypted = null;

            // An invalid file is reported with the same ArgumentNullException as a null argument.
            // IsFileValid also hashes the file and may upgrade it, which moves the stream
            // position, so the read below seeks to 0 first.
            if (null == usr || null == fstrm || false == AccountFileHeader.IsFileValid(fstrm))
            {
                throw new ArgumentNullException();
            }

            try
            {
                // Loads user cryptographic key for decryption.
                bKey = usr.GetEncryptionKey();

                // Computer random initialization vector that was used during the encryption operation.
                bIV = new byte[16];

                // Detected once before the loop. Its i32Index stays -1 unless a slot matches, and
                // that value is the result.
                current = GetCurrentComputer();

                // One instance is reused for every slot; FromByteArray overwrites all the compared
                // fields each time.
                cmptr = new Computer();

                // Copies whole encrypted computer records to a byte array for decryption.
                bEncrypted = new byte[fstrm.Length];

                fstrm.Seek(0x00000000, SeekOrigin.Begin);
                // Decryption below works on this in-memory copy, so the file's bytes stay
                // encrypted.
                fstrm.Read(bEncrypted, 0x00000000, bEncrypted.Length);

                // 'for' loop limits the maximum record count to 50.
                for (i32Index = 0x00000000; i32Index <= 49; i32Index++)
                {
                    // Calculates the offset index of each encrypted computer record.
                    i32Offset = Computer.i32ComputerTableOffset + i32Index * (16 + Computer.i32RecordSize);

                    // Reads every random initial vector to verify whether if a computer record has been deleted or not.
                    Buffer.BlockCopy(bEncrypted, i32Offset, bIV, 0x00000000, bIV.Length); 

                    // Goes to the next record if the first 16-byte of a computer record is zero.
                    if (true == bIV.IsCleared(0x00000000, bIV.Length))
                    {
                        // Empty slots are skipped without decrypting. A written slot's IV never
                        // reads as zero, because Write fills it with non-zero random bytes.
                        continue;
                    }

                    // Starts decryption from after the initialization vector offset index.
                    i32Offset += 16;

                    // Decrypts a computer record.
                    ForceManagerData.AESCrypt(bEncrypted, i32Offset, Computer.i32RecordSize, bKey, bIV, 16, false);

                    // For example, slot 2 has its IV at 55 + 2 × 272 = 599 and its record at bytes
                    // 615 to 870.
                    cmptr.FromByteArray(bEncrypted, i32Offset); // Reads decrypted computer record into a computer instance.

                    // Verifies if current account file contains current computer.
                    if (true == current.Equals(cmptr))
                    {
                        // Returns the file specific computer index of current computer.
                        current.i32Index = i32Index;

                        // The first match wins; later slots are not examined, even if they would
                        // also match.
                        break;
                    }
                }
            }
            catch
            {
                throw;
            }

            // Returns -1 when no slot matched within the tolerance of Equals.
            return current.i32Index;
        }

        /// <summary>
        /// Associates a computer index to the user index in an account file.
        /// </summary>
        public static bool SetRegisteredIndex(User usr, string strFile)
        {
            try
            {
                // Opens the account file for both read and write access permission.
                using (FileStream fstrm = File.Open(strFile, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
                {
                    return SetRegisteredIndex(usr, fstrm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Associates a computer index to the user index in an account file.
        /// </summary>
        public static bool SetRegisteredIndex(User usr, FileStream fstrm)
        {
            Computer current = null;

            // Requires usr.i32Index to be zero. Any failed condition, including an invalid file,
            // throws ArgumentOutOfRangeException.
            if (null == usr || null == fstrm || false == AccountFileHeader.IsFileValid(fstrm) || 0x00000000 != usr.i32Index)
            {
                throw new ArgumentOutOfRangeException();
            }

            // Writes current computer record to an account file and saves the file specific index in a computer instance.
            current = GetCurrentComputer();

            // A freshly detected computer has i32Index -1, so Write picks the first empty slot or
            // evicts the least recently accessed one.
            return Computer.Write(current, usr, fstrm);
        }

        /// <summary>
        /// Returns the BIOS serial number of a computer.
        /// </summary>
        public static string GetBIOSSerialNumber()
        {
            string strSerialNumber = string.Empty;
            ManagementObjectSearcher mgmtSearcher = null;

            try
            {
                // Takes the first BIOS instance with a non-empty SerialNumber. Any WMI failure
                // yields an empty string rather than an exception.
                mgmtSearcher = new ManagementObjectSearcher("select * from Win32_BIOS");
                foreach (ManagementObject mgmtObj in mgmtSearcher.Get())
                {
                    strSerialNumber = (mgmtObj["SerialNumber"] != null) ? mgmtObj["SerialNumber"].ToString() : string.Empty;
                
                    if (0 != strSerialNumber.Length)
                    {
                        break;
                    }
                }
            }
            catch
            {
                strSerialNumber = string.Empty;
            }

            return strSerialNumber;
        }

        /// <summary>
        /// Returns the processor identification number of a computer.
        /// </summary>
        public static string GetProcessorId()
        {
            string strIdNumber = string.Empty;
            ManagementObjectSearcher mgmtSearcher = null;

            try
            {
                // Same pattern: takes the first enumerated processor with a non-empty ProcessorId,
                // and returns an empty string on failure.
                mgmtSearcher = new ManagementObjectSearcher("Select * FROM WIN32_Processor");
                foreach (ManagementObject mgmtObj in mgmtSearcher.Get())
                {
                    strIdNumber = (mgmtObj["ProcessorId"] != null) ? mgmtObj["ProcessorId"].ToString() : string.Empty;

                    if (0 != strIdNumber.Length)
                    {
                        break;
                    }
                }
            }
            catch
            {
                strIdNumber = string.Empty;
            }

            return strIdNumber;
        }

        /// <summary>
        /// Returns the volume serial number of a computer.
        /// </summary>
        public static string GetVolumeSerialNumber(string strVolume)
        {
            string strSerialNumber = string.Empty;
            ManagementObjectSearcher mgmtSearcher = null;

            try
            {
                // Matches DeviceID exactly and case-sensitively against strVolume, such as C:. The
                // first match ends the search, even if its serial is missing.
                mgmtSearcher = new ManagementObjectSearcher("Select * FROM win32_LogicalDisk");
                foreach (ManagementObject mgmtObj in mgmtSearcher.Get())
                {
                    if ((null != mgmtObj["DeviceID"]) && string.Equals(mgmtObj["DeviceID"].ToString(), strVolume))
                    {
                        strSerialNumber = (null != mgmtObj["VolumeSerialNumber"]) ? mgmtObj["VolumeSerialNumber"].ToString() : string.Empty;

                        break;
                    }
                }
            }
            catch
            {
                strSerialNumber = string.Empty;
            }

            return strSerialNumber;
        }

        /// <summary>
        /// Returns the media access control address of a computer.
        /// </summary>
        public static string GetMACAddress()
        {
            string strAddress = string.Empty;
            ManagementObjectSearcher mgmtSearcher = null;

            try
            {
                // Takes the first adapter configuration WMI lists with a non-empty MACAddress, so
                // the result depends on the enumeration order.
                mgmtSearcher = new ManagementObjectSearcher("Select * FROM Win32_NetworkAdapterConfiguration");
                foreach (ManagementObject mgmtObj in mgmtSearcher.Get())
                {
                    strAddress = (mgmtObj["MACAddress"] != null) ? mgmtObj["MACAddress"].ToString() : string.Empty;

                    if (0 != strAddress.Length)
                    {
                        break;
                    }
                }
            }
            catch
            {
                strAddress = string.Empty;
            }

            return strAddress;
        }

        /// <summary>
        /// Determines whether a given media access control address is owned by a network adapter or not.
        /// </summary>
        public static bool IsMACAddressOwner(string strMACAddress)
        {
            ManagementObjectSearcher mgmtSearcher = null;

            try
            {
                mgmtSearcher = new ManagementObjectSearcher("Select * FROM Win32_NetworkAdapterConfiguration");
                foreach (ManagementObject mgmtObj in mgmtSearcher.Get())
                {
                    // Requires an exact ordinal match with the string WMI reports. A query failure
                    // returns false.
                    if ((null != mgmtObj["MACAddress"]) && string.Equals(mgmtObj["MACAddress"].ToString(), strMACAddress))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Reads the data of a computer for the current user instance from an account file.
        /// </summary>
        public static Computer Read(int i32CmptrIndex, User usr, string strFile)
        {
            try
            {
                using (FileStream fstrm = File.Open(strFile, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    return Computer.Read(i32CmptrIndex, usr, fstrm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the data of a computer for the current user instance from an account file.
        /// </summary>
        public static Computer Read(int i32CmptrIndex, User usr, FileStream fstrm)
        {
            byte[] bArr = null;
            byte[] bIV = null;
            byte[] bKey = null;
            Computer cmptr = null;

            // Accepts only slot indexes 0 to 49. Any other index, or a null argument, throws
            // ArgumentOutOfRangeException.
            if (null == usr || null == fstrm || -1 == i32CmptrIndex || 0x00000000 > i32CmptrIndex || 49 < i32CmptrIndex)
            {
                throw new ArgumentOutOfRangeException();
            }

            try
            {
                // An invalid file returns null rather than throwing, unlike GetRegisteredIndex.
                if (false == AccountFileHeader.IsFileValid(fstrm))
                {
                    return null;
                }

                cmptr = new Computer();
                bIV = new byte[16];

                // IsFileValid left the stream at its end, so the slot is sought explicitly. The
                // second Read then continues right after the IV, at the start of the encrypted
                // record.
                fstrm.Seek(i32ComputerTableOffset + i32CmptrIndex * (16 + Computer.i32RecordSize), SeekOrigin.Begin);
                fstrm.Read(bIV, 0x00000000, bIV.Length);

                // For an empty slot the default instance is returned rather than null: empty
                // strings and an access time of now.
                if (false == bIV.IsCleared(0x00000000, bIV.Length))
                {
                    bArr = new byte[Computer.i32RecordSize];

                    fstrm.Read(bArr, 0x00000000, bArr.Length);

                    bKey = usr.GetEncryptionKey();

                    ForceManagerData.AESCrypt(bArr, 0x00000000, bArr.Length, bKey, bIV, 16, false);

                    // The slot index is not stored on the returned instance; callers track it
                    // themselves.
                    cmptr.FromByteArray(bArr, 0x00000000);
                }
            }
            catch
            {
                cmptr = null;

                throw;
            }
            finally
            {
                bArr = null;
                bIV = null;
                bKey = null;
            }

            return cmptr;
        }

        /// <summary>
        /// Writes the data of a computer to an account file.
        /// </summary>
        public static bool Write(Computer cmptr, User usr, string strFile)
        {
            try
            {
                using (FileStream fstrm = File.Open(strFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    return Write(cmptr, usr, fstrm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the data of a computer to an account file.
        /// </summary>
        public static bool Write(Computer cmptr, User usr, FileStream fstrm)
        {
            int i32Index = 0x00000000;
            byte[] bArr = null;
            byte[] bIV = null;
            byte[] bKey = null;
            DateTime dtLastNow = DateTime.Now;
            Computer current = null;

            if (null == cmptr || null == usr || null == fstrm)
            {
                throw new ArgumentNullException();
            }

            try
            {
                if (false == AccountFileHeader.IsFileValid(fstrm))
                {
                    return false;
                }

                bIV = new byte[16];

                // Validates whether current computer is new to account file or not.
                if (-1 == cmptr.i32Index)
                {
                    // Looks for an empty space to write current computer record.
                    for (i32Index = 0x00000000; i32Index <= 49; i32Index++)
                    {
                        // Scans slots in order and takes the first whose 16-byte IV is all zero.
                        fstrm.Seek(i32ComputerTableOffset + i32Index * (16 + Computer.i32RecordSize), SeekOrigin.Begin);
                        fstrm.Read(bIV, 0x00000000, bIV.Length);

                        if (true == bIV.IsCleared(0x00000000, bIV.Length))
                        {
                            cmptr.i32Index = i32Index;

                            break;
                        }
                    }

                    // When all 50 slots are used, slot 49 is the fallback. The loop below replaces
                    // it with the slot whose stored access time is earliest and before now. For
                    // example, with 10:00 in slot 3 and 09:00 in both slots 7 and 12, slot 7 wins
                    // because the strict comparison keeps the first of equal times. If every
                    // stored time lies after now, slot 49 is overwritten.
                    if (-1 == cmptr.i32Index)
                    {
                        cmptr.i32Index = 49;

                        for (i32Index = 0x00000000; i32Index <= 49; i32Index++)
                        {
                            // Each Read validates and hashes the whole file again. Read returns
                            // null for an invalid file, and that result is skipped.
                            current = Computer.Read(i32Index, usr, fstrm);
                            
                            if ((null != current) && (0x00000000 < dtLastNow.CompareTo(current.dtLastAcceess)))
                            {
                                dtLastNow = current.dtLastAcceess;

                                // Chooses the index of the least recently accessed computer to overwrite.
                                cmptr.i32Index = i32Index;
                            }
                        }
                    }
                }

                // Produces cryptographically strong random bytes as an initialization vector to prevent the regeneration of the same cyphertext from the same plaintext and encryption key.
                ForceManagerDataExtension.FillRandomNonZero(bIV);

                // Loads user cryptographic key for encryption.
                bKey = usr.GetEncryptionKey();

                // Encrypts bArr array where bArr array still physically points to the same memory location after the method returns.
                bArr = cmptr.ToByteArray();

                // The 256-byte record is 16 AES blocks encrypted in place with the new IV, so the
                // ciphertext fills exactly the slot's 256 bytes.
                ForceManagerData.AESCrypt(bArr, 0x00000000, bArr.Length, bKey, bIV, 16, true);

                // Puts the random initialization vector before the encrypted computer record in the same space.
                fstrm.Seek(Computer.i32ComputerTableOffset + cmptr.i32Index * (16 + Computer.i32RecordSize), SeekOrigin.Begin);
                fstrm.Write(bIV, 0x00000000, bIV.Length);

                // Continues from the end of the IV, so the IV and the record occupy the slot
                // contiguously.
                fstrm.Write(bArr, 0x00000000, bArr.Length);

                // The table lies in the hashed range, so the stored MD5 must be refreshed, or the
                // next IsFileValid fails.
                AccountFileHeader.WriteMD5(fstrm);
            }
            catch
            {
                throw;
            }
            finally
            {
                bArr = null;
                bIV = null;
                bKey = null;
            }

            return true;
        }
    }
}
