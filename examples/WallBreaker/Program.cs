// placeholder: the example helper writes the real program
public static class Program { public static void Main() { } }
