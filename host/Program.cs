// The start (not yet wired: the boot scene's scripts don't compile yet).
public static class Program { public static int Main(string[] args) { return 0; } }
