/*
 * Gives MelmevexControlButton a name in the ObroTia.Alias namespace through an empty subclass.
 */
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.Localization;

namespace ObroTia.Alias
{
    public class MelmevexControlButtonAlias : MelmevexControlButton
    {

    }
}
