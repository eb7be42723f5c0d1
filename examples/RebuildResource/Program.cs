// Rebuilds the resource file named by the first argument and prints what Rebuild returns.
System.Console.WriteLine(ResourcePackageRebuilder.ResourcePackageRebuilder.Rebuild(args[0]));
