/*
 * Describes named functions together with JSON-like fragments. Constructors of the derived structs
 * set name from PrintFunction and jsonData from CreateJson, which the base GetJson returns. Only
 * TelriLiaReadyStruct fills parameters, so GetParameters returns null for the other structs. The
 * base PrintFunction returns null, and overrides call it but discard the result.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// This class stores all the elements that can be executed by the TelriLia
/// </summary>
[Serializable]
public class TelriLiaFunctionStruct {
    public virtual void Update() {
    }
    public virtual string PrintFunction() {
        return null;
    }
    public virtual string GetJson() {
        return jsonData;
    }

    public virtual object[] GetParameters() {
        return parameters;
    }
    // Stores function name
    public string name = "";
    // Stores json representation of the function
    public string jsonData = "";
    // Stores all parameters that the function can take
    public object[] parameters;
}

/// <summary>
/// This function is executed when TelriLia is ready to show itself to the viewer
/// </summary>
[Serializable]
public class TelriLiaReadyStruct : TelriLiaFunctionStruct {
    public TelriLiaReadyStruct() {
        this.name = PrintFunction();
        this.jsonData = CreateJson();
        this.parameters = CreateParameters();
    }

    public override string PrintFunction() {
        base.PrintFunction();
        return "OnReady";
    }

    public virtual object[] CreateParameters() {
        // The array's runtime type is string[], so only strings can be stored into it through the
        // object[] reference.
        object[] parameters = new string[]{ "OnReady" };
        return parameters;
    }

    public virtual string CreateJson() {
        var functionName = "OnReady";
        var tab = "\t";
        var result = "";
        result += tab + "\"" + functionName + "\" : {}\n";
        return result;
    }
}

[Serializable]
public class TelriLiaExecuteWebMenuStruct : TelriLiaFunctionStruct {
    public string url;

    /// <summary>
    /// The url appears only in name; the JSON fragment is an empty object.
    /// </summary>
    public TelriLiaExecuteWebMenuStruct(string _url) {
        this.url = _url;
        this.name = PrintFunction();
        this.jsonData = CreateJson();
    }

    public override string PrintFunction() {
        base.PrintFunction();
        return "OnExecuteWebMenu - " + url;
    }

    public virtual string CreateJson() {
        var functionName = "OnExecuteWebMenu";
        var tab = "\t";
        var result = "";
        result += tab + "\"" + functionName + "\" : {}\n";
        return result;
    }
}

[Serializable]
public class TelriLiaTitleStruct : TelriLiaFunctionStruct {
    public string title;

    public TelriLiaTitleStruct(string _title) {
        this.title = _title;
        this.name = PrintFunction();
        this.jsonData = CreateJson();
    }

    public override string PrintFunction() {
        base.PrintFunction();
        return "OnSetTitle - " + title;
    }

    /// <summary>
    /// The title is UTF-8 encoded and then Base64, so quotes or newlines in it cannot break the
    /// quoted value; "Hi" becomes "SGk=".
    /// </summary>
    public virtual string CreateJson() {
        var functionName = "OnSetTitle";
        var tab = "\t";
        var tab2 = "\t\t";
        var result = "";
        result += tab + "\"" + functionName + "\" : {\n";
        result += tab2 + "\"title\" : \"" + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(this.title)) + "\"\n";
        result += tab + "}\n";
        return result;
    }
}
