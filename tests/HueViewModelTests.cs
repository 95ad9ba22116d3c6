/*
 * Checks that HueViewModel gets a bridge only once one is paired, and that SelectGroup follows the
 * group the service reports while holding IsUICall false. Each test puts a new bridge on the
 * network, pairs it through the client it gives the view model, then checks the view model's
 * properties.
 */
using Contract.PhilipsHue;
using System.Collections.Generic;
using Xunit;

namespace Ixtelin.Synapse3.HueViewModel.Tests
{
    /// <summary>
    /// Drives HueViewModel as MainControl does, on the stand-in service with a bridge the test
    /// puts on the network.
    /// </summary>
    public class HueViewModelTests
    {
        private static readonly HueGroup LivingRoom = new HueGroup { Id = "1", Name = "Living room" };
        private static readonly HueGroup Desk = new HueGroup { Id = "2", Name = "Desk" };
        private readonly PhilipsHueHttpClient _client = new PhilipsHueHttpClient();
        private readonly HueViewModel _viewModel = new HueViewModel();

        /// <summary>
        /// The paired bridge is static in PhilipsHueHttpClient and outlives each test's client, so
        /// Unpair drops whatever an earlier test paired; without it GetBridge could return that
        /// bridge before Pair.
        /// </summary>
        private void PutOnNetwork(params HueGroup[] groups)
        {
            _client.Unpair();
            PhilipsHueHttpClient.NetworkBridge = new HueBridge { Name = "Bridge", IpAddress = "127.0.0.1", IsBridgeLightingEnabled = true, Groups = new List<HueGroup>(groups) };
        }

        [Fact]
        public void GetBridge_IsTrueOnlyOncePaired()
        {
            PutOnNetwork(LivingRoom);
            Assert.False(_viewModel.GetBridge(_client));
            Assert.Null(_viewModel.Bridge);

            _client.Pair();

            Assert.True(_viewModel.GetBridge(_client));
            Assert.Equal("Bridge", _viewModel.Bridge.Name);
            // Pair hands the lights to the host, so the bridge's flag turns false; with no bridge
            // the view model would report true.
            Assert.False(_viewModel.IsBridgeLightingEnabled);
        }

        [Fact]
        public void SelectGroup_FollowsTheServiceWithoutCountingAsAUserChoice()
        {
            PutOnNetwork(LivingRoom, Desk);
            _client.Pair();
            _viewModel.GetBridge(_client);
            _viewModel.IsUICall = true;
            var isUICallOnChange = new List<bool>();
            _viewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(HueViewModel.SelectedGroup)) isUICallOnChange.Add(_viewModel.IsUICall);
            };

            // No SelectedGroupId is set yet, so no Id matches and the first group, LivingRoom, is
            // chosen.
            _viewModel.SelectGroup(PhilipsHueStatus.EMPTY);
            Assert.Same(LivingRoom, _viewModel.SelectedGroup);

            // This stores Id "2" on the paired bridge, and SelectGroup rereads the bridge through
            // the client and finds Desk by that Id.
            _client.SelectGroup(Desk);
            _viewModel.SelectGroup(PhilipsHueStatus.WHITE_BALANCE_COLOR);
            Assert.Same(Desk, _viewModel.SelectedGroup);

            // A bridge with no groups replaces the paired one, so neither lookup finds a group and
            // the selection becomes null.
            PutOnNetwork();
            _client.Pair();
            _viewModel.SelectGroup(PhilipsHueStatus.EMPTY);
            Assert.Null(_viewModel.SelectedGroup);

            // The three selections each ran with IsUICall false, and the value set at the start is
            // back afterwards.
            Assert.Equal(new[] { false, false, false }, isUICallOnChange);
            Assert.True(_viewModel.IsUICall);
        }
    }
}
