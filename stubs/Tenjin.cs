// Stand-in for the Tenjin analytics SDK, a plain one: Connect sends nothing and prints one line.
using System;
using System.Collections.Generic;

public class BaseTenjin
{
    readonly string apiKey;

    internal BaseTenjin(string apiKey) => this.apiKey = apiKey;

    public void Connect() => Console.WriteLine("Tenjin: Connect " + apiKey);
}

public static class Tenjin
{
    static readonly Dictionary<string, BaseTenjin> Instances = new Dictionary<string, BaseTenjin>();

    /// <summary>One instance per key.</summary>
    public static BaseTenjin getInstance(string apiKey)
    {
        if (!Instances.TryGetValue(apiKey, out var instance)) Instances[apiKey] = instance = new BaseTenjin(apiKey);
        return instance;
    }
}
