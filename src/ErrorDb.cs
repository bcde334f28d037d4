using System.Collections.Generic;
using UnityEngine;
using System;
using CYVERA.Analytics;


#if UNITY_EDITOR
using UnityEditor;
#endif

using System.Xml.Linq;
using System.Xml.XPath;
using System.Linq;
using ObjectPersistence;

public class ErrorDb : MonoBehaviour 
{
    public enum eErrorCategory
    {
        Connection,
        IAP,
        Purchase,
        Hacking,
        Account,
        Generic
    };

    public TextAsset errorXml = null;
    private List<Error> GameErrors = new List<Error>();
    
    public void Init()
    {
        LoadFromTextAsset(errorXml);
    }

    public string PostError(int erCode)
    {
        string erMsg = "Game Error.\nError Code: 00000";

        Error error = GameErrors.Find(er => er.ErrorCode == erCode);
        if (error != null)
        {
            erMsg = string.Format("{1} \nError Code: {0}", error.ErrorCode, error.ErrorMessage);
        }
        return erMsg;
    }
    
    public string PostError(int erCode, string additionalInfo)
    {
        string erMsg = "ERROR: Game Error. Error Code: 00000";
        
        Error error = GameErrors.Find(er => er.ErrorCode == erCode);
        if (error != null)
        {
            erMsg = string.Format("{1} \nError Code: {0}", error.ErrorCode, error.ErrorMessage);
            #if UNITY_EDITOR
            Debug.LogError("AdditionalInfo: " + additionalInfo);
            #endif
        }
        return erMsg;
    }
    
    public string PostSOAPError(int erCode, string erMsg)
    {
        string finalErrorMessage = string.Format("{0}: {2} \nError Code: {1}", "SOAP", erCode, erMsg);

        return finalErrorMessage;
    }

    public void LoadFromTextAsset(TextAsset asset)
    {
        XDocument doc = XDocument.Parse(asset.text, LoadOptions.None);
        LoadFromDocument(doc);
    }

    private void LoadFromDocument (XDocument document)
    {
        XElement root = document.Element("Errors");
        List<XElement> errorElements = root.Elements("Error").ToList();

        foreach (XElement element in errorElements)
        {
            int errorCode = Convert.ToInt32(element.Element("Code").Value);
            string errorMessage = element.Element("Message").Value;
            eErrorCategory category = eErrorCategory.Generic;
            if (!string.IsNullOrEmpty(element.Element("Category").Value))
            {
                category = (eErrorCategory)Enum.Parse(typeof(eErrorCategory), element.Element("Category").Value);
            }
            
            GameErrors.Add(new Error(errorCode, errorMessage, category));
        }
    }

    public class Error
    {
        private int m_errorCode;
        private string m_errorMessage;
        private eErrorCategory m_errorCategory;

        public Error(int code, string msg, eErrorCategory category)
        {
            m_errorCode = code;
            m_errorMessage = msg;
            m_errorCategory = category;
        }

        public int ErrorCode
        {
            get
            {
                return m_errorCode;
            }
        }

        public string ErrorMessage
        {
            get
            {
                return m_errorMessage;
            }
        }

        public eErrorCategory ErrorCategory
        {
            get
            {
                return m_errorCategory;
            }
        }
    }
}
