/// <summary>
/// What kind of value a command's parameter holds: a number or a string, with the unit the script
/// gave a number in, or a value that the engine fills in itself (SYSTEM).
/// </summary>
public enum E_PARSER_PARAMETER_TYPE
{
    EPPT_NUMBER,
    EPPT_STRING,
    EPPT_NUMBER_SYSTEM,
    EPPT_STRING_SYSTEM,
    EPPT_NUMBER_SECOND,
    EPPT_NUMBER_DECIBEL,
    EPPT_NUMBER_PERCENT,
    EPPT_NUMBER_FRAME
}

/// <summary>
/// How a parameter got its value; SPECIFIED is 0, which the engine reads as "given in the script".
/// </summary>
public enum E_PARSER_PARAMETER_IS
{
    EPPI_SPECIFIED = 0,
    EPPI_OMITTED,
    EPPI_DEFAULT,
    EPPI_SYSTEM
}

/// <summary>
/// One named parameter of a command: its string value, its number value, how it was given and its
/// type. A struct, since the parser fills arrays of them in place.
/// </summary>
public struct Parameter
{
    public string name;
    public string cval;
    public float fval;
    public E_PARSER_PARAMETER_IS pis;
    public E_PARSER_PARAMETER_TYPE type;
}
