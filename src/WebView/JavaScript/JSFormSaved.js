try {
    if (elo && elo.communication && elo.communication.PostMessageHandler) {
        elo.communication.PostMessageHandler.handleMessage({
            data: {
                referenceId: 'DMS_DESKTOP',
                type: 'message',
                msg: { type: 'MESSAGE', name: 'SAVED' }
            }
        });
    }
} catch (e) {}
