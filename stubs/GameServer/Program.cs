// Stand-in for the game's server: serves HTTP on 127.0.0.1 only.
public static class Program
{
    public static int Main(string[] args) { return 0; }
}
