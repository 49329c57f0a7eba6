using System.Collections.Specialized;
using Cyrofen.FensaVik.MediaImporter;
using Xunit;

namespace MediaImporter.Tests
{
    public class MediaImportCollectionTests
    {
        [Fact]
        public void DisabledNotifyDropsNoticesAndRefreshSendsOneReset()
        {
            var list = new MediaImportCollection<string>();
            var actions = new System.Collections.Generic.List<NotifyCollectionChangedAction>();
            list.CollectionChanged += (s, e) => actions.Add(e.Action);

            list.DisableNotify = true;
            list.Add("a");
            list.Add("b");
            Assert.Empty(actions);

            list.Refresh();
            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset }, actions);
            Assert.False(list.DisableNotify);

            list.Add("c");
            Assert.Equal(NotifyCollectionChangedAction.Add, actions[1]);
        }
    }
}
