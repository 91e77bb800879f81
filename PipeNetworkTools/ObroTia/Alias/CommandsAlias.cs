/*
 * Gives the graphics Commands type a name in the ObroTia.Alias namespace through an empty
 * subclass.
 */
using PipeNetworkTools.Graphics;

namespace ObroTia.Alias
{
    public class CommandsAlias : Commands
    {

    }
}
