/* The client side of SolrilioWebCombo. The drop-down image's onclick calls
   $(img).SolrilioWebCombo(options) with what Render writes; the list (fillBox) is filled from
   jsonUrl a page of size rows at a time, asking for the next page when it is scrolled to its bottom. */
(function ($) {
    function load(o) {
        var list = o.fillBox;
        if (list.data('busy') || !list.data('more')) return;
        var page = { start: list.children('.row').length, size: o.size };
        var data = typeof o.params == 'string' ? o.params + (o.params ? '&' : '') + $.param(page) : $.extend({}, o.params, page);
        list.data('busy', true).append('<div class="loading"></div>');
        $.getJSON(o.jsonUrl, data, function (rows) {
            list.data('busy', false).children('.loading').remove();
            $.each(rows, function (i, row) {
                $('<div class="row"></div>').text(row[o.dataText]).data('row', row).appendTo(list);
            });
            list.data('more', rows.length >= o.size);
        });
    }

    $.fn.SolrilioWebCombo = function (o) {
        var list = o.fillBox;
        if (list.is(':visible')) { list.hide(); return this; }
        o.closeBox.hide();
        list.show();
        if (!list.data('loaded') || o.realtimeUpdate) {
            list.empty().data('loaded', true).data('more', true);
            load(o);
        }
        list.unbind('.combo').undelegate('.combo').bind('scroll.combo', function () {
            if (this.scrollTop + this.clientHeight >= this.scrollHeight - 1) load(o);
        }).delegate('.row', 'click.combo', function () {
            var row = $(this).data('row');
            o.textBox.val(row[o.dataText]);
            o.valueBox.val(row[o.dataValue]);
            list.hide();
            o.textBox.change();
        });
        return this;
    };
})(jQuery);
