<%@ Page Language="C#" %>
<%@ Register Assembly="CydeTix" Namespace="CydeTix" TagPrefix="cc" %>
<script runat="server">
    void Combo_ValueChanged(object sender, EventArgs e)
    {
        SolrilioWebCombo combo = (SolrilioWebCombo)sender;
        Changed.Text += combo.ID + " changed: " + combo.Value + " / " + combo.Text + " ";
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>SolrilioWebCombo example</title></head>
<body>
<form id="form1" runat="server">
    <p>Cultures with "an" in their name, 10 rows at a time:</p>
    <cc:SolrilioWebCombo ID="Culture" runat="server" HandleUrl="Cultures.ashx" DataValueField="Name"
        DataTextField="EnglishName" RowRange="10" Parameter="'q=an'" OnValueChanged="Combo_ValueChanged" />
    <p>English cultures, asked for at every opening; a choice posts back at once:</p>
    <cc:SolrilioWebCombo ID="English" runat="server" HandleUrl="Cultures.ashx" DataValueField="Name"
        DataTextField="EnglishName" Parameter="{q:'English'}" RealtimeUpdate="True" AutoPostBack="true"
        Width="250.5pt" Height="100px" OnValueChanged="Combo_ValueChanged" />
    <p>Any culture, with no value field and an editable text:</p>
    <cc:SolrilioWebCombo ID="Free" runat="server" HandleUrl="Cultures.ashx" DataTextField="NativeName"
        TextReadOnly="false" OnValueChanged="Combo_ValueChanged" />
    <p><asp:Button ID="Submit" runat="server" Text="Submit" /></p>
    <p><asp:Label ID="Changed" runat="server" EnableViewState="false" /></p>
</form>
</body>
</html>
