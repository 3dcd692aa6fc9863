/*
 * Enumerates the three game kinds: two Ark editions and Palworld.
 */
namespace GsConfigTool.Models;

public enum GameType
{
    ArkSurvivalEvolved,
    ArkSurvivalAscended,
    Palworld
}
