/*
 * Holds one company's id, name and org number for display, shown by its name, and derives a
 * display initial and a color from the name.
 */
using System;
using System.Windows.Media;

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Classes
{
    /// <summary>
    ///     Class CompanyItem.
    /// </summary>
    public class CompanyItem
    {
        public int OrgId { get; set; }
        public string Name { get; set; }
        public string OrgNo { get; set; }
        public char Initial { get; set; }
        public string OrgColor { get; set; }

        public CompanyItem(int orgId, string name, string orgNo)
        {
            OrgId = orgId;
            Name = name;
            OrgNo = orgNo;
            // Takes the first character, so the name must be non-empty and non-null or
            // construction throws.
            Initial = name[0];
            OrgColor = GetRandomColor();
        }

        public override string ToString()
        {
            return Name;
        }
        public string GetRandomColor()
        {
            // Seeding with the name's hash gives the same name the same "#AARRGGBB" color within a
            // run.
            var random = new Random(Name.GetHashCode());
            var color = Color.FromRgb((byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256));

            return color.ToString();
        }
    }
}
