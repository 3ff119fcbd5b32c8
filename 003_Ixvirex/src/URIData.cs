/// <summary>A decoded app link (URIHelper.GetDecodedURIData): what to do and with which value.</summary>
public class URIData
{
    public string SourceURI;
    public Ixvirex.URIActionType ActionType;
    public string Value;
}
