/// <summary>
/// Plain fields for an event name, command name, wait flag, skipscript and Parameter array.
/// </summary>
public class Doit
{
    public string eventname;
    public string commandname;
    public bool wait;
    public int skipscript;
    public Parameter[] parameter;
    public int numparameter;
    public Doit()
    {
        eventname = "";
        commandname = "";
    }

}
