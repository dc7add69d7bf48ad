/*
 * Checks a round trip through the Json wrapper with a list of interface-typed items. Start
 * serialises a fresh Container without type info and then with it, comparing each string to its
 * expected literal. It then deserialises the typed string back into a Container and checks that
 * serialising that result without type info gives the untyped literal again. A mismatch logs the
 * first differing prefix through LogDiffs and an error showing both strings.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Services.Core.Data;

namespace SbsUnity.Tests
{
    public class TestLitJson : MonoBehaviour
    {
        private BaseClass obj;
        Container container;

        string correctJson = "{\"list\":[{\"Str\":\"baseClass\",\"MyInt\":10,\"name\":\"child1\"},{\"Str\":\"baseClass\",\"MyInt\":10,\"extraInfo\":\"child2\",\"name\":\"child1\"}]}"; 
        string correctJsonWithTypeInfo = "{\"@typeInfo\":\"SbsUnity.Tests.Container, Assembly-CSharp\",\"list\":[{\"@typeInfo\":\"SbsUnity.Tests.ChildClass, Assembly-CSharp\",\"Str\":\"baseClass\",\"MyInt\":10,\"name\":\"child1\"},{\"@typeInfo\":\"SbsUnity.Tests.ChildClass2, Assembly-CSharp\",\"Str\":\"baseClass\",\"MyInt\":10,\"extraInfo\":\"child2\",\"name\":\"child1\"}]}";

        void Start()
        {
            Container cont = new Container();
            string json = Json.Serialize(cont, false);

            if (json != correctJson){
                LogDiffs(json, correctJson);
                Debug.LogError("json: " + json + " should be: " + correctJson); 
            }

            json = Json.Serialize(cont, true);
            if (json != correctJsonWithTypeInfo) {
                LogDiffs(json, correctJsonWithTypeInfo);
                Debug.LogError("json: " + json + " should be: " + correctJsonWithTypeInfo); 
            }

            // The untyped comparison below can only match if deserialising restores both concrete
            // children with their field values.
            cont = Json.Deserialize<Container>(json, true);
            json = Json.Serialize(cont, false);

            if (json != correctJson) {
                LogDiffs(json, correctJson);
                Debug.LogError("json: " + json + " should be: " + correctJson); 
            }

            Debug.Log("Tests passed!");
        }

        private void LogDiffs(string json, string correctJson)
        {
            string output = string.Empty;
            // Walks the shorter of the two lengths and logs the prefix up to and including the
            // first differing character: "abc" against "abd" logs "abc". If one string is a prefix
            // of the other, nothing is logged.
            for(int i =0; i< correctJson.Length && i < json.Length; i++){
                output += json[i];
                if(json[i] != correctJson[i])
                {
                    Debug.Log("differs after: " + output);
                    break;
                }
            }
        }

    }

    public class BaseClass : IDummy
    {
        public BaseClass(){
            this.Str = "baseClass";
            this.MyInt = 10;
        }

        public string Str { get; set;}

        /// <summary>
        /// MyInt is ignored only when deserialising, so it is still written out; after a round trip
        /// its value comes from the constructor's 10.
        /// </summary>
        [LitJson.JsonIgnore(LitJson.JsonIgnoreWhen.Deserializing)]
        public int MyInt { get; set;}
    }

    public interface IDummy
    {
        string Str { get; set; }
        int MyInt { get; set; }
    }

    public class Container
    {
        /// <summary>
        /// The list is typed as IDummy, yet the expected JSON still contains each concrete child's
        /// own fields, name and extraInfo.
        /// </summary>
        public List<IDummy> list = new List<IDummy>();

        public Container(){
            this.list.Add(new ChildClass());
            this.list.Add(new ChildClass2());
        }

    }

    public class ChildClass: BaseClass
    {
        public string name = "child1";
    }

    public class ChildClass2 : ChildClass
    {
        public string extraInfo = "child2";
    }
}
