//! for communication between the procs
public class ProcMessage
{
    public ProcMessage() { }
}
