using ZalmeMex.Features.CanOpen.OdEntries;

namespace ZalmeMex.Devices.CanOpen.Landatra
{
    public partial class ProxyDcSystemCar : ZalmeMex.EquipmentProxy.ProxyDcSystem 
    {
		/// <summary>
		/// Registers the DC system entries. NoInlining keeps this long method as its own frame, so
		/// the JIT does not fold it into a caller. The arguments to each VodEntry are the list, the
		/// index, the subindex, the size in bytes, a read delegate and a write delegate.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitVodDc()
		{
			// The new objects are not assigned anywhere, so each entry takes effect only through
			// what its constructor does with ListVodDcSystem. Indexes from 8192 (0x2000) up fall
			// in the CANopen manufacturer-specific range. Each index/subindex pair appears only
			// once in this method.
			new VodEntry(this.ListVodDcSystem, 8192, 1, 2, () => atd(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 2, 1, () => ate(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 3, 1, () => atf(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 4, 1, () => atg(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 5, 1, () => ath(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 6, 1, () => ati(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 7, 1, () => atj(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 8, 1, () => atk(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 9, 1, () => telletia(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 10, 1, () => atm(), null);
			// Subindices 11 and 12 are 4 bytes wide, while the rest of 0x2000 are 1 or 2 bytes.
			new VodEntry(this.ListVodDcSystem, 8192, 11, 4, () => atn(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 12, 4, () => atp(), null);
			// Subindex 13 of 0x2000 has no entry here, so the subindices do not have to be
			// contiguous.
			new VodEntry(this.ListVodDcSystem, 8192, 14, 1, () => atq(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 15, 1, () => atr(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 16, 2, () => ats(), null);
			new VodEntry(this.ListVodDcSystem, 8192, 17, 2, () => att(), null);
			// Index 8193 (0x2001) has subindices 1 to 8, all 2 bytes. The entries from here to
			// index 8198 pass null as the write delegate, so these objects have no write handler.
			new VodEntry(this.ListVodDcSystem, 8193, 1, 2, () => atu(), null);
			new VodEntry(this.ListVodDcSystem, 8193, 2, 2, () => atv(), null);
			new VodEntry(this.ListVodDcSystem, 8193, 3, 2, () => atw(), null);
			new VodEntry(this.ListVodDcSystem, 8193, 4, 2, () => atx(), null);
			new VodEntry(this.ListVodDcSystem, 8193, 5, 2, () => aty(), null);
			new VodEntry(this.ListVodDcSystem, 8193, 6, 2, () => atz(), null);
			new VodEntry(this.ListVodDcSystem, 8193, 7, 2, () => aua(), null);
			new VodEntry(this.ListVodDcSystem, 8193, 8, 2, () => aub(), null);
			new VodEntry(this.ListVodDcSystem, 8194, 1, 2, () => auc(), null);
			new VodEntry(this.ListVodDcSystem, 8194, 2, 2, () => aud(), null);
			new VodEntry(this.ListVodDcSystem, 8194, 3, 2, () => aue(), null);
			new VodEntry(this.ListVodDcSystem, 8196, 1, 2, () => auf(), null);
			new VodEntry(this.ListVodDcSystem, 8196, 2, 2, () => aug(), null);
			new VodEntry(this.ListVodDcSystem, 8196, 3, 2, () => auh(), null);
			new VodEntry(this.ListVodDcSystem, 8196, 4, 2, () => aui(), null);
			new VodEntry(this.ListVodDcSystem, 8196, 5, 2, () => auj(), null);
			new VodEntry(this.ListVodDcSystem, 8196, 6, 2, () => auk(), null);
			// Index 8198 (0x2006) has a single 1-byte entry. The indexes 8195 and 8197 are
			// skipped.
			new VodEntry(this.ListVodDcSystem, 8198, 1, 1, () => aul(), null);
			// From index 8225 (0x2021) on, most entries pass a write delegate that forwards the
			// received value to its own method. The subindices here are 1, 2, 4, 6, 8, 10 and 11.
			new VodEntry(this.ListVodDcSystem, 8225, 1, 2, () => aum(), (value) => aun((value)));
			new VodEntry(this.ListVodDcSystem, 8225, 2, 2, () => auo(), (value) => aup((value)));
			new VodEntry(this.ListVodDcSystem, 8225, 4, 2, () => auq(), (value) => aur((value)));
			new VodEntry(this.ListVodDcSystem, 8225, 6, 2, () => aus(), (value) => aut((value)));
			new VodEntry(this.ListVodDcSystem, 8225, 8, 2, () => auu(), (value) => auv((value)));
			new VodEntry(this.ListVodDcSystem, 8225, 10, 2, () => auw(), (value) => auy((value)));
			new VodEntry(this.ListVodDcSystem, 8225, 11, 2, () => auz(), (value) => ava((value)));
			new VodEntry(this.ListVodDcSystem, 8226, 1, 2, () => avb(), (value) => avc((value)));
			new VodEntry(this.ListVodDcSystem, 8227, 1, 2, () => avd(), (value) => ave((value)));
			new VodEntry(this.ListVodDcSystem, 8227, 2, 2, () => avf(), (value) => avg((value)));
			new VodEntry(this.ListVodDcSystem, 8227, 3, 2, () => avh(), (value) => avi((value)));
			new VodEntry(this.ListVodDcSystem, 8227, 4, 2, () => avj(), (value) => avk((value)));
			new VodEntry(this.ListVodDcSystem, 8227, 8, 2, () => avl(), (value) => avm((value)));
			new VodEntry(this.ListVodDcSystem, 8228, 1, 1, () => avn(), (value) => avo((value)));
			new VodEntry(this.ListVodDcSystem, 8228, 2, 2, () => avp(), (value) => avq((value)));
			new VodEntry(this.ListVodDcSystem, 8228, 3, 2, () => avr(), (value) => avt((value)));
			new VodEntry(this.ListVodDcSystem, 8228, 4, 2, () => avu(), (value) => avv((value)));
			new VodEntry(this.ListVodDcSystem, 8228, 5, 2, () => avw(), (value) => avx((value)));
			new VodEntry(this.ListVodDcSystem, 8229, 1, 2, () => avy(), (value) => avz((value)));
			new VodEntry(this.ListVodDcSystem, 8229, 2, 2, () => awa(), (value) => awb((value)));
			new VodEntry(this.ListVodDcSystem, 8229, 3, 2, () => awc(), (value) => awd((value)));
			new VodEntry(this.ListVodDcSystem, 8229, 4, 2, () => awe(), (value) => awf((value)));
			new VodEntry(this.ListVodDcSystem, 8229, 5, 2, () => awg(), (value) => awh((value)));
			new VodEntry(this.ListVodDcSystem, 8229, 6, 2, () => awi(), (value) => awj((value)));
			new VodEntry(this.ListVodDcSystem, 8231, 1, 1, () => awk(), (value) => awl((value)));
			// Index 8240 (0x2030) has one 4-byte entry, and it takes no write delegate.
			new VodEntry(this.ListVodDcSystem, 8240, 1, 4, () => awm(), null);
			// Index 8241 (0x2031) has 32 entries, subindices 1 to 32, each 4 bytes and writable.
			new VodEntry(this.ListVodDcSystem, 8241, 1, 4, () => awn(), (value) => awo((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 2, 4, () => awp(), (value) => awq((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 3, 4, () => awr(), (value) => aws((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 4, 4, () => awt(), (value) => awu((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 5, 4, () => awv(), (value) => aww((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 6, 4, () => awx(), (value) => awy((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 7, 4, () => awz(), (value) => axa((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 8, 4, () => axb(), (value) => axc((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 9, 4, () => axd(), (value) => axe((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 10, 4, () => axf(), (value) => axg((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 11, 4, () => axh(), (value) => axi((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 12, 4, () => axj(), (value) => axk((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 13, 4, () => axl(), (value) => axm((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 14, 4, () => axn(), (value) => axo((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 15, 4, () => axp(), (value) => axq((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 16, 4, () => axr(), (value) => axs((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 17, 4, () => axt(), (value) => axu((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 18, 4, () => axv(), (value) => axw((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 19, 4, () => axx(), (value) => axy((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 20, 4, () => axz(), (value) => aya((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 21, 4, () => ayb(), (value) => ayc((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 22, 4, () => ayd(), (value) => aye((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 23, 4, () => ayf(), (value) => ayg((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 24, 4, () => ayh(), (value) => ayi((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 25, 4, () => ayj(), (value) => ayk((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 26, 4, () => ayl(), (value) => aym((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 27, 4, () => ayn(), (value) => ayo((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 28, 4, () => ayp(), (value) => ayq((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 29, 4, () => ayr(), (value) => ays((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 30, 4, () => ayt(), (value) => ayu((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 31, 4, () => ayv(), (value) => ayw((value)));
			new VodEntry(this.ListVodDcSystem, 8241, 32, 4, () => ayx(), (value) => ayy((value)));
			// Index 8256 (0x2040) uses 1-byte entries at scattered subindices: 1 to 4, 11, 12, 41,
			// 51 and 201 to 203.
			new VodEntry(this.ListVodDcSystem, 8256, 1, 1, () => ayz(), (value) => aza((value)));
			new VodEntry(this.ListVodDcSystem, 8256, 2, 1, () => azb(), (value) => azc((value)));
			new VodEntry(this.ListVodDcSystem, 8256, 3, 1, () => azd(), (value) => aze((value)));
			new VodEntry(this.ListVodDcSystem, 8256, 4, 1, () => azf(), (value) => azg((value)));
			new VodEntry(this.ListVodDcSystem, 8256, 11, 1, () => azh(), (value) => azi((value)));
			new VodEntry(this.ListVodDcSystem, 8256, 12, 1, () => azj(), (value) => azk((value)));
			new VodEntry(this.ListVodDcSystem, 8256, 41, 1, () => azl(), (value) => azm((value)));
			new VodEntry(this.ListVodDcSystem, 8256, 51, 1, () => azn(), (value) => azo((value)));
			// Subindices 201 to 203 still fit in the 8-bit CANopen subindex range, which goes up
			// to 255.
			new VodEntry(this.ListVodDcSystem, 8256, 201, 1, () => azp(), (value) => azq((value)));
			new VodEntry(this.ListVodDcSystem, 8256, 202, 1, () => azr(), (value) => azs((value)));
			new VodEntry(this.ListVodDcSystem, 8256, 203, 1, () => azt(), (value) => azu((value)));
			// Index 8258 (0x2042) has two 4-byte entries. Both pass no write delegate.
			new VodEntry(this.ListVodDcSystem, 8258, 1, 4, () => azv(), null);
			new VodEntry(this.ListVodDcSystem, 8258, 2, 4, () => azw(), null);
		}
	}
}
