namespace iSMP3Configurator.Helper
{
    /// <summary>
    /// Type of a command parameter, as named in AllCommands.xml
    /// </summary>
    public enum iSVarTyp
    {
        /// <summary>
        /// NONE parameters are left out of Command.ToString; names are parsed case-insensitively.
        /// </summary>
        NONE,
        STRING,
        INTEGER,
        BOOL
    }
}
