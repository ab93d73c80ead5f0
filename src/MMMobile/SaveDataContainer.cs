/*
 * Boxes any save object as a JSON string using Newtonsoft.Json with reference loops ignored, and
 * turns it back into a requested type on demand.
 */
using Newtonsoft.Json;

namespace MMMobile
{
    /// <summary>
    /// 存档数据盒：把任意存档对象以 JSON 文本装箱，拆箱时按字段名还原成所需类型
    /// </summary>
    public class SaveDataContainer
    {
        public static readonly JsonSerializerSettings JsonSetting = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public string Data;

        public SaveDataContainer()
        {
        }

        public SaveDataContainer(object _data)
        {
            Data = JsonConvert.SerializeObject(_data, JsonSetting);
        }

        public T Unbox<T>()
        {
            // A null or empty payload unboxes to default(T), null for classes, without calling the
            // serializer.
            if (string.IsNullOrEmpty(Data))
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(Data, JsonSetting);
        }
    }
}
