// Stand-in for the Facebook SDK's result types: what a graph, login or share call answers.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }

    class Result : IGraphResult, ILoginResult, IShareResult
    {
        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        public Texture2D Texture { get; private set; }

        public Result(IDictionary<string, object> dictionary, Texture2D texture = null)
        {
            ResultDictionary = dictionary;
            // RawResult is serialized here from the given dictionary with System.Text.Json,
            // whereas the SDK keeps the raw response text it received.
            RawResult = JsonSerializer.Serialize(dictionary);
            Texture = texture;
        }

        public Result(string error)
        {
            Error = error;
            RawResult = JsonSerializer.Serialize(new Dictionary<string, object> {
                { "error", new Dictionary<string, object> { { "message", error } } } });
        }
    }

    public static class Utilities
    {
        public static bool TryGetValue<T>(IDictionary<string, object> dictionary, string key, out T value)
        {
            if (dictionary.TryGetValue(key, out object found) && found is T)
            {
                value = (T)found;
                return true;
            }
            value = default(T);
            return false;
        }
    }
}
