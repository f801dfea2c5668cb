using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Classes;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers;
using CytaRa.Incoming.VirtualPrinter.TransferApi.Contract.Results;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Pages
{
    /// <summary>
    /// Interaction logic for CompanyPage.xaml
    /// </summary>
    public partial class CompanyPage : Page
    {
        private readonly int _userId;

        /// <summary>
        /// Lists the organisations with the company chosen last time preselected.
        /// </summary>
        public CompanyPage(List<SwitchableOrganizationDto> organizations, string userName, int userId)
        {
            InitializeComponent();

            _userId = userId;
            tbUserName.Text = userName;

            var companies = organizations
                .Select(x => new CompanyItem(x.OrganizationId, x.OrganizationName, x.OrgNo))
                .ToList();
            lbCompanies.ItemsSource = companies;

            var companyId = RegistryHelper.GetCompanyId();
            lbCompanies.SelectedItem = companies.FirstOrDefault(x => x.OrgId == companyId);
        }

        /// <summary>
        /// Stores the chosen company for the next start and transfers as it; with nothing chosen
        /// the click does nothing.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (!(lbCompanies.SelectedItem is CompanyItem company)) return;

            RegistryHelper.SetCompanyId(company.OrgId);

            var loginCompany = new LoginResult.Company
            {
                OrgId = company.OrgId,
                Name = company.Name,
                OrgNo = company.OrgNo
            };
            NavigationService?.Navigate(new TransferPage(loginCompany, _userId));
        }
    }
}
