/*
 * A place selection form that moves the short description and shows it only when it holds HTML,
 * sized to its preferred height.
 */
using CybeZa.Core;
using CybeZa.Forms;
using CybeZa.Controls;

internal sealed class StoragePlaceForm : CybeZa.AppliedForms.SelStoragePlaceForm
{
    public StoragePlaceForm(CybeZa.Core.Form ownerForm, IParameterable caller, System.Collections.Hashtable parameters)
        : base(ownerForm, caller, parameters)
    {
        hvShortDescription.Location = new System.Drawing.Point(7, 108);
    }
    protected override void StretchShortDescription()
    {
        bool isVisible = !string.IsNullOrEmpty(hvShortDescription.InnerHtml);
        hvShortDescription.Visible = isVisible;
        if (isVisible)
        {
            // With scrolling off, the view shows its content at full height.
            hvShortDescription.AutoScroll = false;
            hvShortDescription.Height = hvShortDescription.PreferredHeight;
        }
    }
}
