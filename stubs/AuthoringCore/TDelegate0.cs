// Stand-in for the host's AuthoringCore library: its delegate with no parameters and no result.
namespace Cyrofen.FensaVik.Create.AuthoringCore
{
    public delegate void TDelegate0();
}
