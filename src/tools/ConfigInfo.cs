/*
 * Defines the settings saved to config.yaml through YAML serialization of public properties,
 * together with the per-line node choices kept in city. SaveLineNode also round-trips through a
 * "Pid|Cid|NN" string.
 */
using System;
using System.Collections.Generic;

namespace lorlatra.tools
{
    public class ConfigInfo
    {
        public string selectLintName { set; get; }
        public string username {  set; get; }
        public string password { set; get; }
        public string tokenInfo { set; get; }
        public bool saveUser {  set; get; }
        public bool checkXiyi { set; get; }
        public int lineCityType { set; get; }
        /// <summary>
        /// These initial values remain whenever the property is absent from the YAML file, since
        /// deserialization only sets keys that are present.
        /// </summary>
        public int? cityId { set; get; } = -1;
        public int? provinceId { set; get; } = -1;
        public int? lineType { set; get; } = 1;
        public string nodecode { set; get; } = "";
        public int isHigh { set; get;} = 1;
        public List<int> highCity { set; get;} = new List<int>();
        public List<SaveLine> city { set; get; } = new List<SaveLine>();

        public bool reConnct { set; get; }
        public bool autoChangeIp { set; get; }
        public int autoChangeIpTime { set; get; } = 5;
        public int vpnType { set; get;} = 0;
        public bool clearIE { set; get; }

        public List<int> backline { set; get; } = new List<int>();

        public bool autoStart { set; get; }

    }

    public class SaveLine
    {
        public int Lid { set; get; }
        /// <summary>
        /// N lists the chosen nodes for the line whose id is Lid.
        /// </summary>
        public List<SaveLineNode> N { set; get; } = new List<SaveLineNode>();
    }
    public class SaveLineNode
    {
        public int Pid { set; get; }
        public int Cid {  set; get; }   
        public string NN { set; get; }


        public override string ToString()
        {
            // For example Pid 3, Cid 12 and NN "a" give "3|12|a".
            return $"{this.Pid}|{this.Cid}|{this.NN}";
        }

        public SaveLineNode()
        {
        }

        public SaveLineNode(string str)
        {
            // Any split other than three parts leaves Pid and Cid at 0 and NN null, so an NN
            // containing '|' cannot be read back; a non-numeric id leaves only that field at 0.
            var strs = str.Split('|');
            if (strs.Length == 3)
            {
                if (int.TryParse(strs[0], out int pid))
                {
                    this.Pid = pid;
                }
                if (int.TryParse(strs[1], out int cid))
                {
                    this.Cid = cid;
                }
                this.NN = strs[2];
            }
        }
  }
}
