/*
 * Plain holder pairing a command name with its CommandResoultCode result.
 */
namespace XMVC {
    public class CommandResultVo
    {
        public string CommandName;
        public CommandResoultCode Result;
    }
}
