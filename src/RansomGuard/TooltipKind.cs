/*
 * Identifies what a tooltip describes: nothing, a process, or a file path.
 */
namespace RansomGuard;

public enum TooltipKind
{
    None,
    Process,
    FilePath
}
