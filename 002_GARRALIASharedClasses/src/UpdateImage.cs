/*
 * Describes one image file in a device update: the type of image, its version, the source file
 * name and path, and the FTP settings used to fetch it, tied to the UpdateRequest it belongs to.
 * The image type selects the name the file gets on the device, the temporary name it is written
 * under first, and the device directory it goes into. fullTargetFilePath joins the directory and
 * name. For FPGA images the name also depends on the hardware request's p_PcbIssue.
 */
using System;
using System.IO;
using GARRALIA.SharedClasses.Enums;

namespace GARRALIA.SharedClasses
{
    public class UpdateImage
    {
        private int m_id;
        private UpdateImageType m_imageType;
        private int m_version;
        private string m_fileName;
        private string m_filePath;
        private bool m_updateRequired;
        private string m_ftpHost;
        private string m_ftpUserName;
        private string m_ftpPassword;

        /// <summary>
        /// Used only by the FPGA cases, which cast it to HardwareUpdateRequest; any other request
        /// type makes that cast throw InvalidCastException.
        /// </summary>
        private UpdateRequest m_updateRequest;

        /// <summary>
        /// Leaves the image type at the enum's default value, the version at 0 and the file name
        /// and path null until the setters are called.
        /// </summary>
        public UpdateImage(UpdateRequest _updateRequest)
        {
            m_updateRequest = _updateRequest;
        }

        public UpdateImage(UpdateRequest _updateRequest, UpdateImageType _imageType, int _version, string _fileName,
                           string _filePath)
        {
            m_updateRequest = _updateRequest;
            m_imageType = _imageType;
            m_version = _version;
            m_fileName = _fileName;
            m_filePath = _filePath;
        }

        /// <summary>
        /// Name the file gets on the device. FIRMWARE, FPGA, KERNEL, WEBSERVICE and UBOOT use fixed
        /// names, PROG is derived from the source file name, and every other type keeps the source
        /// file name unchanged.
        /// </summary>
        public string targetFileName
        {
             get
             {
                switch (m_imageType)
                {
                    case UpdateImageType.FIRMWARE:
                        return "garralia270app";

                    case UpdateImageType.FPGA:
                        // Needs a HardwareUpdateRequest with deviceInfo set; a null request gives
                        // a NullReferenceException here. A p_PcbIssue of 9 or more selects the
                        // second name.
                        if(((HardwareUpdateRequest)m_updateRequest).deviceInfo.p_PcbIssue >= 9)
                            return "garralia270mk2.bit.new";
                        return "garralia270.bit";

                    case UpdateImageType.KERNEL:
                        return "uImage";

                    case UpdateImageType.PROG:
                        // Drops only the last extension: "tool.tar.gz" becomes "tool.tar", "tool"
                        // stays "tool", and ".cfg" becomes an empty string because the dot is at
                        // index 0. A null m_fileName throws.
                        int index = m_fileName.LastIndexOf('.');
                        if (index >= 0) return m_fileName.Remove(index);
                        return m_fileName;

                    case UpdateImageType.WEBSERVICE:
                        return "webservice";
                        
                    case UpdateImageType.UBOOT:
                        return "u-boot.bin.new";

                    default:
                        return m_fileName;
                }
             }
        }

        /// <summary>
        /// Name the file is written under before it takes the target name. Only the fixed-name
        /// types get an ".update" suffix; PROG and every type in default reuse targetFileName, so
        /// for them the temporary and final names are the same.
        /// </summary>
        public string tempFileName
        {
            get
            {
                switch (m_imageType)
                {
                    case UpdateImageType.FIRMWARE:
                        return "garralia270app.update";

                    case UpdateImageType.FPGA:
                        if(((HardwareUpdateRequest)m_updateRequest).deviceInfo.p_PcbIssue >= 9)
                            return "garralia270mk2.bit.new.update";
                        return "garralia270.bit.update";

                    case UpdateImageType.KERNEL:
                        return "uImage.update";

                    case UpdateImageType.WEBSERVICE:
                        return "webservice.update";

                    case UpdateImageType.UBOOT:
                        return "u-boot.bin.new.update";

                    default:
                        return targetFileName;
                }
            }
        }

        /// <summary>
        /// Device directory for each image type. Any type not listed throws.
        /// </summary>
        public string targetFilePath
        {
            
            get
            {
                switch (m_imageType)
                {
                    case UpdateImageType.FIRMWARE:
                        return "/sbin/";

                    case UpdateImageType.PROG:
                        return "/sbin/";

                    case UpdateImageType.KERNEL:
                        return "/uboot/";

                    case UpdateImageType.FPGA:
                        return "/uboot/";

                    case UpdateImageType.LIB:
                        return "/lib/";

                    case UpdateImageType.WEBSERVICE:
                        return "/home/";

                    case UpdateImageType.TAR:
                        return "/home/";

                    case UpdateImageType.DB:
                        return "/home/";

                    case UpdateImageType.SDTUP:
                        return "/home/";

                    case UpdateImageType.UBOOT:
                        return "/uboot/";

                    default:
                        // Also reached through fullTargetFilePath, which reads this property
                        // before it reads targetFileName.
                        throw new Exception("Unhandled image type (" + imageType + ") in targetFilePath!");
                }
            }
        }
                                
        public int id
        {
            get
            {
                return m_id;
            }
            set
            {
                m_id = value;
            }
        }

        public UpdateImageType imageType
        {
            get
            {
                return m_imageType;
            }
            set
            {
                m_imageType = value;
            }
        }

        /// <summary>
        /// UBOOT shows as "boot loader"; every other type shows as its enum name in lower case, for
        /// example KERNEL as "kernel".
        /// </summary>
        public string imageTypeDisplayName
        {
            get
            {
                if (m_imageType == UpdateImageType.UBOOT) return "boot loader";
                return m_imageType.ToString().ToLower();
            }
        }
    

        /// <summary>
        /// Example: an FPGA image with file name "x.bit" gives "fpga x.bit".
        /// </summary>
        public string imageDescription
        {
            get { return imageTypeDisplayName + " " + m_fileName; }
        }

        public int version
        {
            get
            {
                return m_version;
            }
            set
            {
                m_version = value;
            }
        }

        public string fileName
        {
            get
            {
                return m_fileName;
            }
            set
            {
                m_fileName = value;
            }
        }
        
        public string filePath
        {
            get
            {
                return m_filePath;
            }
            set
            {
                m_filePath = value;
            }
        }

        public bool updateRequired
        {
            get
            {
                return m_updateRequired;
            }
            set
            {
                m_updateRequired = value;
            }
        }

        public string ftpHost
        {
            get
            {
                return m_ftpHost;
            }
            set
            {
                m_ftpHost = value;
            }
        }

        public string ftpUserName
        {
            get
            {
                return m_ftpUserName;
            }
            set
            {
                m_ftpUserName = value;
            }
        }
        
        public string ftpPassword
        {
            get
            {
                return m_ftpPassword;
            }
            set
            {
                m_ftpPassword = value;
            }
        }

        /// <summary>
        /// Example: KERNEL gives Path.Combine("/uboot/", "uImage") = "/uboot/uImage". Because the
        /// directory already ends in '/', no separator is added.
        /// </summary>
        public string fullTargetFilePath
        {
            get { return Path.Combine(targetFilePath, targetFileName);   }
        }


        public UpdateRequest updateRequest
        {
            get
            {
                return m_updateRequest;
            }
            set
            {
                m_updateRequest = value;
            }
        }


    }

}
