/*
 * Static table that maps each mode group to its player modes. Platform groups and product-line
 * groups overlap, so one mode can belong to several groups.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class RenderPlayerModeGroup
{
    public RenderPlayerModeGroups group = RenderPlayerModeGroups.Unset;
    public RenderPlayerMode[] modes = new RenderPlayerMode[] { };

    public RenderPlayerModeGroup(RenderPlayerModeGroups group, RenderPlayerMode[] modes)
    {
        this.group = group;
        this.modes = modes;
    }

    /// <summary>
    /// All lists the 12 modes. Each platform group holds its platform's modes, Linux holds none,
    /// and each product-line group holds that line's modes across platforms. Adding a mode means
    /// adding it to All and to every group it belongs to.
    /// </summary>
    public static RenderPlayerModeGroup[] renderPlayerModeGroups = new RenderPlayerModeGroup[]
    {
        new RenderPlayerModeGroup(
            RenderPlayerModeGroups.All,
            new RenderPlayerMode[]{
                RenderPlayerMode.Development_Android,
                RenderPlayerMode.TelriLia_Android,
                RenderPlayerMode.GalvoDex_Android,
				RenderPlayerMode.GalvoDex_Android_Chinese,
                RenderPlayerMode.Development_Ios,
                RenderPlayerMode.TelriLia_Ios,
                RenderPlayerMode.GalvoDex_Ios,
                RenderPlayerMode.Development_Windows,
                RenderPlayerMode.TelriLia_Windows,
                RenderPlayerMode.GalvoDex_Windows,
                RenderPlayerMode.GalvoDex_Mac,
                RenderPlayerMode.Development_Mac
            }
        ),
        new RenderPlayerModeGroup(RenderPlayerModeGroups.Android, new RenderPlayerMode[]{ RenderPlayerMode.TelriLia_Android, RenderPlayerMode.GalvoDex_Android, RenderPlayerMode.GalvoDex_Android_Chinese, RenderPlayerMode.Development_Android } ),
        new RenderPlayerModeGroup(RenderPlayerModeGroups.Ios, new RenderPlayerMode[]{ RenderPlayerMode.TelriLia_Ios, RenderPlayerMode.GalvoDex_Ios, RenderPlayerMode.Development_Ios } ),
        new RenderPlayerModeGroup(RenderPlayerModeGroups.Windows, new RenderPlayerMode[]{ RenderPlayerMode.TelriLia_Windows, RenderPlayerMode.GalvoDex_Windows, RenderPlayerMode.Development_Windows } ),
        new RenderPlayerModeGroup(RenderPlayerModeGroups.Linux, new RenderPlayerMode[]{  } ),
        new RenderPlayerModeGroup(RenderPlayerModeGroups.Mac, new RenderPlayerMode[]{ RenderPlayerMode.GalvoDex_Mac, RenderPlayerMode.Development_Mac } ),
        new RenderPlayerModeGroup(RenderPlayerModeGroups.Development, new RenderPlayerMode[]{ RenderPlayerMode.Development_Android, RenderPlayerMode.Development_Ios, RenderPlayerMode.Development_Windows, RenderPlayerMode.Development_Mac } ),
        new RenderPlayerModeGroup(RenderPlayerModeGroups.TelriLia, new RenderPlayerMode[]{ RenderPlayerMode.TelriLia_Android, RenderPlayerMode.TelriLia_Ios, RenderPlayerMode.TelriLia_Windows } ),
        new RenderPlayerModeGroup(RenderPlayerModeGroups.GalvoDex, new RenderPlayerMode[]{ RenderPlayerMode.GalvoDex_Android, RenderPlayerMode.GalvoDex_Android_Chinese, RenderPlayerMode.GalvoDex_Ios, RenderPlayerMode.GalvoDex_Windows, RenderPlayerMode.GalvoDex_Mac } ),
    };

    /// <summary>
    /// Linear search over the table. It returns the first matching group's own array, not a copy,
    /// so a caller that writes into the result changes the table. A group with no entry, such as
    /// Unset, gets a new empty array, and Linux gets its stored empty array.
    /// </summary>
    public static RenderPlayerMode[] GetModes(RenderPlayerModeGroups group)
    {
        int i = 0;
        for (i = 0; i < renderPlayerModeGroups.Length; i++)
        {
            if (group == renderPlayerModeGroups[i].group)
            {
                return renderPlayerModeGroups[i].modes;
            }
        }
        return new RenderPlayerMode[] { };
    }
}
