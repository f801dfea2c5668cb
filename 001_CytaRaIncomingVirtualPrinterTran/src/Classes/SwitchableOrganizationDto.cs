/*
 * Plain data shapes for switching organizations and describing the signed-in user: flat
 * organization lists, a tree of organizations, a temporary token with a user id, and user profile
 * details. None of them holds logic.
 */
using System.Collections.Generic;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Classes
{
    public class SwitchableOrganizationDto
    {
        public int OrganizationId { get; set; }
        public string OrganizationName { get; set; }
        public string OrgNo { get; set; }
        public string CustomerNo { get; set; }
    }

    public class SwitchableOrganizationsDto
    {
        public List<SwitchableOrganizationDto> RecentOrganizations { get; set; }
        public List<SwitchableOrganizationDto> AllOrganizations { get; set; }
        /// <summary>
        /// The same organizations as a hierarchy, next to the flat recent and full lists.
        /// </summary>
        public List<OrganizationTreeNode> AllOrganizationsTree { get; set; }
    }

    public class TempTokenDto
    {
        public string Token { get; set; }
        public int Userid { get; set; }
    }

    public class UserDetailsDto
    {
        public System.Guid UserGuid { get; set; }

        public string Username { get; set; }

        public string FullName { get; set; }

        public string OrganizationName { get; set; }

        public string OrganizationNumber { get; set; }

        public string OrganizationCustomerNo { get; set; }

        public System.Guid OrganizationGuid { get; set; }

        public string CultureCode { get; set; }

        public int NumberOfAvailableOrganizations { get; set; }
    }

    public class OrganizationTreeNode
    {
        public int OrgId { get; set; }
        /// <summary>
        /// Nullable, so a node may carry no parent id; ParentOrgId and Children both describe the
        /// hierarchy.
        /// </summary>
        public int? ParentOrgId { get; set; }
        public string Name { get; set; }
        public string OrgNo { get; set; }
        public string CustomerNo { get; set; }
        public IEnumerable<OrganizationTreeNode> Children { get; set; }
    }
}
