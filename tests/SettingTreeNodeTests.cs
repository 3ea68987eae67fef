/*
 * Checks SettingTreeNode without any window: the caption it builds for each value type, which of
 * its two image indexes it shows for a boolean, and how it reads, restores and saves a value under
 * Helpers.Key. The constructor clears the program's registry keys before each test, so a value
 * stored by one test never reaches the next.
 */
using Microsoft.Win32;
using Xunit;

namespace FTouchSL.Tests
{
    public class SettingTreeNodeTests
    {
        public SettingTreeNodeTests()
        {
            Helpers.ClearRegistry();
        }

        /// <summary>
        /// Each row gives a type, a value and the expected Text. Key and value name are null, so
        /// the node shows the given value without reading the registry. The KeyModifiers caption
        /// keeps its trailing space, and 255 is written as the six hex digits 0000FF.
        /// </summary>
        [Theory]
        [InlineData(ValueType.String, "abc", "Name: abc")]
        [InlineData(ValueType.Delay, 100, "Name: 100 ms")]
        [InlineData(ValueType.Sound, "", "Name: Disabled")]
        [InlineData(ValueType.Vibration, 50, "Name: 50 ms")]
        [InlineData(ValueType.Vibration, 0, "Name: Disabled")]
        [InlineData(ValueType.Range, 5, "Name: 5")]
        [InlineData(ValueType.Size, 40, "Name: 40 pixels")]
        [InlineData(ValueType.Color, 255, "Name: 0000FF")]
        [InlineData(ValueType.KeyCode, 13, "Name: 13")]
        [InlineData(ValueType.KeyModifiers, 5, "Name: Shift Alt ")]
        [InlineData(ValueType.KeyModifiers, 0, "Name: None")]
        [InlineData(ValueType.Action, 0, "Name: No action")]
        [InlineData(ValueType.Action, ActionType.SendKey, "Name: Send key")]
        [InlineData(ValueType.Application, true, "Name (excluded)")]
        [InlineData(ValueType.Application, false, "Name")]
        [InlineData(ValueType.Dimensions, null, "Name")]
        public void CaptionFollowsValueType(ValueType type, object value, string caption)
        {
            Assert.Equal(caption, new SettingTreeNode("Name", type, value, null, null, 1, 0).Text);
        }

        [Fact]
        public void BooleanIconFollowsValue()
        {
            // With image indexes 7 and 3, the true value 1 is expected to show 7. Setting false
            // switches it to 3, and the boolean caption carries no value text.
            SettingTreeNode node = new SettingTreeNode("Name", ValueType.Boolean, 1, null, null, 7, 3);
            Assert.Equal("Name", node.Text);
            Assert.Equal(7, node.ImageIndex);
            node.Value = false;
            Assert.Equal(3, node.ImageIndex);
        }

        [Fact]
        public void ReadsStoredValueElseDefault()
        {
            // With nothing stored, the node keeps its default of 100. After a DWord 250 is written
            // it reads 250. A value name absent from the key still yields its own default of 7.
            Assert.Equal(100, new SettingTreeNode("T", ValueType.Delay, 100, Helpers.Key, "Timeout", 2, 2).Value);

            Registry.SetValue(Helpers.Key, "Timeout", 250, RegistryValueKind.DWord);
            Assert.Equal(250, new SettingTreeNode("T", ValueType.Delay, 100, Helpers.Key, "Timeout", 2, 2).Value);
            Assert.Equal(7, new SettingTreeNode("T", ValueType.Delay, 7, Helpers.Key, "Missing", 2, 2).Value);
        }

        [Fact]
        public void RestoreValueResetsOnlyMemory()
        {
            Registry.SetValue(Helpers.Key, "Timeout", 250, RegistryValueKind.DWord);
            SettingTreeNode node = new SettingTreeNode("T", ValueType.Delay, 100, Helpers.Key, "Timeout", 2, 2);
            // RestoreValue is expected to bring back the default (caption 100 ms) only in memory;
            // the stored 250 stays.
            node.RestoreValue();
            Assert.Equal("T: 100 ms", node.Text);
            Assert.Equal(250, Registry.GetValue(Helpers.Key, "Timeout", null));
        }

        [Theory]
        [InlineData(ValueType.String, "x", RegistryValueKind.String)]
        [InlineData(ValueType.Sound, "a.wav", RegistryValueKind.String)]
        [InlineData(ValueType.Boolean, true, RegistryValueKind.DWord)]
        [InlineData(ValueType.Action, ActionType.ExecutePlugin, RegistryValueKind.DWord)]
        [InlineData(ValueType.Delay, 30, RegistryValueKind.DWord)]
        public void SaveValueWritesKind(ValueType type, object value, RegistryValueKind kind)
        {
            SettingTreeNode node = new SettingTreeNode("N", type, value, Helpers.Key, "V", 1, 0);
            node.SaveValue();
            // Reopens the same key through its path under LocalMachine. Strings and sound paths
            // are expected as String, and booleans, actions and delays as DWord.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\FTouchSL\GeneralConfig"))
                Assert.Equal(kind, key.GetValueKind("V"));
        }

        [Fact]
        public void NodeWithoutKeyNeitherReadsNorSaves()
        {
            // A node with a value name but a null key must write nothing, so Timeout stays absent.
            SettingTreeNode node = new SettingTreeNode("N", ValueType.Delay, 5, null, "Timeout", 2, 2);
            node.SaveValue();
            Assert.Null(Registry.GetValue(Helpers.Key, "Timeout", null));
        }
    }
}
