/*
 * A named, described preset that holds optional Ark settings, Palworld settings, or both; either
 * may be null.
 */
namespace GsConfigTool.Models;

public class ServerTemplate
{
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public ArkServerSettings? Settings { get; set; }
    public PalworldServerSettings? PalSettings { get; set; }
}
