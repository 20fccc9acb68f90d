/// <summary>
/// Bundles a sender's ID and name with a message text, each set by the only constructor.
/// </summary>
public class PrivateMessageRequestClass {
   
    public int senderID;
    public string senderName;
    public string theMessage;
    
    public PrivateMessageRequestClass(int tmpID, string tmpName, string tmpMsg) {
        senderID = tmpID;
        senderName = tmpName;
        theMessage = tmpMsg;
    }
}
