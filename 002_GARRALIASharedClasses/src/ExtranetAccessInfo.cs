/*
 * Models a contact together with its company and its login user, and fills all three from one XML
 * response. ExtranetContact owns one ExtranetCompany and one ExtranetUser, created in its
 * constructor, and LoadFromExtranetXml writes into those existing objects rather than replacing
 * them. The loader reads attributes of elements under /response/output/data/contact, taking the
 * company from assigned_company when that element is present and from company otherwise. The
 * remaining members are plain properties plus read-only properties that join strings.
 */
using System;
using System.Xml;
using GARRALIA.SharedClasses;
using GARRALIA.SharedClasses.Enums;

namespace GARRALIA.SharedClasses
{
    /// <summary>
    /// LoadFromExtranetXml never sets Password or CanDebug, so they keep null and false unless a
    /// caller assigns them.
    /// </summary>
    public class ExtranetUser
    {
        private int m_Id;
        public int Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        private ExtranetUserGroup m_UserGroup;
        public ExtranetUserGroup UserGroup
        {
            get { return m_UserGroup; }
            set { m_UserGroup = value; }
        }

        private string m_Username;
        public string Username
        {
            get { return m_Username; }
            set { m_Username = value; }
        }

        private string m_Password;

        public string Password
        {
            get { return m_Password; }
            set { m_Password = value; }
        }

        private bool m_CanDebug;
        public bool CanDebug
        {
            get { return m_CanDebug; }
            set { m_CanDebug = value; }
        } 
    }

    /// <summary>
    /// LoadFromExtranetXml fills every field of this class except AssignedContact, which stays null
    /// unless set elsewhere.
    /// </summary>
    public class ExtranetCompany
    {
        private int m_Id;
        public int Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        private ExtranetCompanyRole m_CompanyRole;
        public ExtranetCompanyRole CompanyRole
        {
            get { return m_CompanyRole; }
            set { m_CompanyRole = value; }
        }


        private string m_Name;
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        private string m_Country;
        public string Country
        {
            get { return m_Country; }
            set { m_Country = value; }
        }
        private string m_Region;
        public string Region
        {
            get { return m_Region; }
            set { m_Region = value; }
        }
        private string m_Zip;
        public string Zip
        {
            get { return m_Zip; }
            set { m_Zip = value; }
        }
        private string m_City;
        public string City
        {
            get { return m_City; }
            set { m_City = value; }
        }
        private string m_AddressLine1;
        public string AddressLine1
        {
            get { return m_AddressLine1; }
            set { m_AddressLine1 = value; }
        }
        private string m_AddressLine2;
        public string AddressLine2
        {
            get { return m_AddressLine2; }
            set { m_AddressLine2 = value; }
        }

        private string m_Phone;
        public string Phone
        {
            get { return m_Phone; }
            set { m_Phone = value; }
        }
        private string m_AdminEmail;
        public string AdminEmail
        {
            get { return m_AdminEmail; }
            set { m_AdminEmail = value; }
        }
        private string m_SupportEmail;
        public string SupportEmail
        {
            get { return m_SupportEmail; }
            set { m_SupportEmail = value; }
        }

        private string m_AssignedContact;
        public string AssignedContact
        {
            get { return m_AssignedContact; }
            set { m_AssignedContact = value; }
        }

        #region nice to have methods

        public string RegionAndCountry
        {
            get 
            {
                // Only an exactly empty region drops the separator: region "" with country "C"
                // gives "C", while region "R" gives "R,C" with no space after the comma.
                if(m_Region == string.Empty)
                {
                    return m_Country;
                }
                else
                {
                    return m_Region + "," + m_Country;
                }
            }
        }
        public string AddressLine1And2
        {
            get
            {
                // The lines are joined with Environment.NewLine, which is "\r\n" on Windows and
                // "\n" elsewhere, so the joined text differs by platform.
                if(m_AddressLine2 == string.Empty)
                {
                    return m_AddressLine1;
                }
                else
                {
                    return m_AddressLine1 + System.Environment.NewLine + m_AddressLine2;
                }
            }
        }
        #endregion
    }

    public class ExtranetContact
    {
        private int m_Id;
        public int Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        private int m_CompanyId;
        public int CompanyId
        {
            get { return m_CompanyId; }
            set { m_CompanyId = value; }
        }

        private string m_FirstName;
        public string FirstName
        {
            get { return m_FirstName; }
            set { m_FirstName = value; }
        }
        private string m_LastName;
        public string LastName
        {
            get { return m_LastName; }
            set { m_LastName = value; }
        }
        private string m_Email;
        public string Email
        {
            get { return m_Email; }
            set { m_Email = value; }
        }

        private ExtranetCompany m_Company;
        public ExtranetCompany Company
        {
            get { return m_Company; }
            set { m_Company = value; }
        }

        private ExtranetUser m_User;
        public ExtranetUser User
        {
            get { return m_User; }
            set { m_User = value; }
        }

        #region constructors

        /// <summary>
        /// Creating both children here lets LoadFromExtranetXml assign into m_Company and m_User
        /// directly, and lets FullNameWithCompany read Company.Name on a fresh contact.
        /// </summary>
        public ExtranetContact()
        {
            m_Company = new ExtranetCompany();
            m_User = new ExtranetUser();
        }
        #endregion
        #region helper methods

        public bool LoadFromExtranetXml(XmlDocument _xml)
        {
            // Only this element and its id attribute decide the return value; the user, company,
            // country and region nodes are fetched after that check passes.
            XmlNode contactNode = _xml.SelectSingleNode("/response/output/data/contact");

            // check if a contact could be found
            if(contactNode != null && contactNode.Attributes.GetNamedItem("id") != null)
            {
                XmlNode userNode = _xml.SelectSingleNode("/response/output/data/contact/user");

                //this will either be an assigned_company for a hardware ticket, or company (if its an extranet-login)
                XmlNode companyNode;
                // When both elements exist, assigned_company is used; the same XPath is evaluated
                // once to test and once to fetch.
                if(_xml.SelectSingleNode("/response/output/data/contact/assigned_company") != null)
                {
                    companyNode = _xml.SelectSingleNode("/response/output/data/contact/assigned_company");
                }
                else
                {
                    companyNode = _xml.SelectSingleNode("/response/output/data/contact/company");
                }
                
                // Country and region come from elements directly under contact, not from the
                // company element, yet are stored on m_Company.
                XmlNode countryNode = _xml.SelectSingleNode("/response/output/data/contact/country");
                XmlNode regionNode = _xml.SelectSingleNode("/response/output/data/contact/region");



                //fill personal properties
                this.m_Id = Convert.ToInt32(contactNode.Attributes.GetNamedItem("id").Value);
                this.m_LastName = contactNode.Attributes.GetNamedItem("last_name").Value;
                this.m_FirstName = contactNode.Attributes.GetNamedItem("first_name").Value;
                // Convert.ToInt32 parses the attribute text, and non-numeric text throws
                // FormatException rather than giving false; fields assigned before the throw keep
                // their new values.
                this.m_CompanyId = Convert.ToInt32(contactNode.Attributes.GetNamedItem("company_id").Value);
                this.m_Email = contactNode.Attributes.GetNamedItem("email").Value;
                
                //fill the attached company properties
                this.m_Company.Id = Convert.ToInt32(companyNode.Attributes.GetNamedItem("id").Value);
                this.m_Company.Name = companyNode.Attributes.GetNamedItem("name").Value;
                // The number is cast straight to the enum, and a C# enum cast accepts values with
                // no named member, so no validation happens here.
                this.m_Company.CompanyRole = (ExtranetCompanyRole)Convert.ToInt32(companyNode.Attributes.GetNamedItem("company_role_id").Value);
                
                this.m_Company.AddressLine1 = companyNode.Attributes.GetNamedItem("address_line1").Value;
                this.m_Company.AddressLine2 = companyNode.Attributes.GetNamedItem("address_line2").Value;
                this.m_Company.City = companyNode.Attributes.GetNamedItem("city").Value;
                this.m_Company.Zip = companyNode.Attributes.GetNamedItem("zipcode").Value;

                this.m_Company.Phone = companyNode.Attributes.GetNamedItem("phone").Value;
                this.m_Company.AdminEmail = companyNode.Attributes.GetNamedItem("admin_email").Value;
                this.m_Company.SupportEmail = companyNode.Attributes.GetNamedItem("support_email").Value;

                this.m_Company.Country = countryNode.Attributes.GetNamedItem("name").Value;
                // An empty region name makes RegionAndCountry return just the country.
                this.m_Company.Region = regionNode.Attributes.GetNamedItem("name").Value;

                //fill the user properties
                this.m_User.Id = Convert.ToInt32(userNode.Attributes.GetNamedItem("id").Value);
                this.m_User.Username = userNode.Attributes.GetNamedItem("username").Value;
                // group_id is cast to the enum the same way as the company role, so any integer is
                // stored.
                this.m_User.UserGroup = (ExtranetUserGroup)Convert.ToInt32(userNode.Attributes.GetNamedItem("group_id").Value);

                // true means the contact, company and user fields were filled; without a contact
                // id the method changes nothing and returns false.
                return true;
            }

            return false;
        }
        #region nice to have methods
        /// <summary>
        /// Null strings concatenate as empty text in C#: first "A" and last "B" give "A B", and a
        /// null first name with last "B" gives " B".
        /// </summary>
        public string FullName
        {
            get { return m_FirstName + " " + m_LastName; }
        }
        public string FullNameWithCompany
        {
            // With FullName "A B" and company name "C", this gives "A B, C"; it reads whatever
            // Company object is currently assigned.
            get { return this.FullName + ", " + m_Company.Name; }
        }
        #endregion
        #endregion
    }
}
