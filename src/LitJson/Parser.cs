// LitJson.Parser.cs
#define LITJSON_INCLUDE_AS

using System;


namespace LitJson
{
    public class Parser
    {
        #region Do it myself
        #region Exporters
        /// <summary>
        /// Floats are widened to double before being written, so JsonMapper emits them through its
        /// double path.
        /// </summary>
        private static ExporterFunc<float> Float2JsonData = delegate(float obj, JsonWriter writer)
        {
            writer.Write(Convert.ToDouble(obj));
        };
        #endregion
        #region Importers
        /// <summary>
        /// Narrows numbers read as double back to float so that float members can be filled from
        /// JSON.
        /// </summary>
        private static ImporterFunc<Double, float> JsonDataToFloat = delegate(Double input)
        {
            return Convert.ToSingle(input);
        };

        /// <summary>
        /// Widens int readings to long so that long members accept integer JSON values.
        /// </summary>
        private static ImporterFunc<int, long> JsonDataToInt64 = delegate(int input)
        {
            return Convert.ToInt64(input);
        };
        #endregion
        #endregion

        /// <summary>
        /// Runs before ToObject or ToJson is first reached, so these three conversions are
        /// registered with JsonMapper before any mapping happens.
        /// </summary>
        static Parser()
        {
            JsonMapper.RegisterExporter(Float2JsonData);
            JsonMapper.RegisterImporter(JsonDataToFloat);
            JsonMapper.RegisterImporter(JsonDataToInt64);
        }
        // 文字列をオブジェクトに変換する
        public static T ToObject<T>(string json) { return JsonMapper.ToObject<T>(json); }

        // オブジェクトを string に変換する
        public static string ToJson(object obj) { return JsonMapper.ToJson(obj); }
    }
}
