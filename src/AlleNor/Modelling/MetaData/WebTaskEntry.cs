/*
 * Describes a named web task with a description, a URL and a task type. The URL is kept in the
 * base Value and is excluded from XML serialization under its own name. The task type is written
 * as an XML attribute.
 */
using System;

namespace AlleNor.Modelling.MetaData {
    [Serializable]
    public class WebTaskEntry : Attribute {
        private WebTaskTypes _TaskType;
            
        [System.Xml.Serialization.XmlAttribute]
        public WebTaskTypes TaskType {
            get { return this._TaskType; }
            set { this._TaskType = value; }
        }

        [
        System.Xml.Serialization.XmlIgnore
        ]
        public string Url {
            get { return base.Value; }
            set { base.Value = value; }
        }

        public WebTaskEntry(string name, string description, string url, WebTaskTypes taskType)
            : base(name, url) {
            this._TaskType = taskType;
            base.Description = description;
        }

        //For XML serialization
        public WebTaskEntry() { }
    }
}
